// Stand-in for the host platform, not the real one: the plug-in bases, whose methods do nothing,
// and the event arguments that the host hands them.
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using System;
using System.Collections.Generic;

namespace Kingdee.BOS.Core.DynamicForm.PlugIn
{
    public abstract class AbstractDynamicWebFormBuilderPlugIn
    {
        public virtual void CreateControl(Args.CreateControlEventArgs e)
        {
        }
    }
}

namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args
{
    public class CreateControlEventArgs
    {
        public Appearance ControlAppearance { get; set; }
        public JSONObject Control { get; set; } = new JSONObject();
    }
}

namespace Kingdee.BOS.Core.List.PlugIn
{
    public abstract class AbstractListPlugIn
    {
        public Context Context { get; set; }
        public IDynamicFormView View { get; set; }
        /// <summary>
        /// The same view, seen as a list.
        /// </summary>
        public IListView ListView
        {
            get { return this.View as IListView; }
        }

        public virtual void PrepareFilterParameter(FilterArgs e)
        {
        }

        public virtual void AfterBindData(EventArgs e)
        {
        }

        public virtual void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
        }
    }
}

namespace Kingdee.BOS.Core.List.PlugIn.Args
{
    public class FilterArgs
    {
        public string FilterString { get; set; }
    }

    public class ShowConvertOpFormEventArgs
    {
        public FormOperationEnum ConvertOperation { get; set; }
        /// <summary>
        /// The push targets offered.
        /// </summary>
        public List<ConvertBillElement> Bills { get; set; }
    }
}

namespace Kingdee.BOS.Core.Bill.PlugIn
{
    public abstract class AbstractBillPlugIn
    {
        public Context Context { get; set; }
        public IDynamicFormView View { get; set; }
    }
}
