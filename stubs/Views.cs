// Stand-in for the host platform, not the real one: the form view, its model, its list menu and
// the form operations.
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core.DynamicForm
{
    public interface IDynamicFormView
    {
        DynamicFormOpenParameter OpenParameter { get; }
        DataModel Model { get; }
        BarItemControl GetMainBarItem(string key);
        void InvokeFieldUpdateService(string key, int row);
    }

    /// <summary>
    /// What the form was opened with.
    /// </summary>
    public class DynamicFormOpenParameter
    {
        private readonly Dictionary<string, object> customParameters = new Dictionary<string, object>();
        public string FormId { get; set; }

        public object GetCustomParameter(string name)
        {
            return this.customParameters.TryGetValue(name, out object value) ? value : null;
        }

        public void SetCustomParameter(string name, object value)
        {
            this.customParameters[name] = value;
        }
    }

    /// <summary>
    /// The field values of the form, by field key and row.
    /// </summary>
    public class DataModel
    {
        private readonly Dictionary<(string, int), object> values = new Dictionary<(string, int), object>();

        public object GetValue(string key, int row)
        {
            return this.values.TryGetValue((key, row), out object value) ? value : null;
        }

        /// <summary>
        /// A numeric id sets a base-data field: it reads back as that record, and 0 clears it.
        /// </summary>
        public void SetValue(string key, object value, int row)
        {
            if (value is long || value is int)
            {
                long id = Convert.ToInt64(value);
                value = id == 0 ? null : new DynamicObject { ["id"] = id };
            }
            this.values[(key, row)] = value;
        }
    }

    /// <summary>
    /// A menu item's control on the client.
    /// </summary>
    public class BarItemControl
    {
        public bool Visible { get; set; } = true;
        public string Text { get; set; }
    }

    /// <summary>
    /// A form view that is also a list view.
    /// </summary>
    public class DynamicFormView : IListView
    {
        private readonly Dictionary<string, BarItemControl> barItemControls = new Dictionary<string, BarItemControl>();
        public DynamicFormOpenParameter OpenParameter { get; } = new DynamicFormOpenParameter();
        public DataModel Model { get; } = new DataModel();
        public LayoutInfo BillLayoutInfo { get; } = new LayoutInfo();
        /// <summary>
        /// The field update calls made, in order, so that a caller can see they ran.
        /// </summary>
        public List<(string Key, int Row)> FieldUpdates { get; } = new List<(string Key, int Row)>();

        public BarItemControl GetMainBarItem(string key)
        {
            if (!this.barItemControls.TryGetValue(key, out BarItemControl control))
            {
                BarItem item = this.BillLayoutInfo.GetFormAppearance().ListMenu.BarItems.FirstOrDefault(i => i.Key == key);
                control = new BarItemControl { Text = item?.Text };
                this.barItemControls[key] = control;
            }
            return control;
        }

        public void InvokeFieldUpdateService(string key, int row)
        {
            this.FieldUpdates.Add((key, row));
        }
    }

    public enum FormOperationEnum
    {
        Push,
        Draw
    }

    public static class FormOperation
    {
        public const long Operation_Push = 1;
        public const long Operation_Filter = 2;
        public const long Operation_Close = 3;
        public const long Operation_Refresh = 4;
        public const long Operation_View = 5;
        public const long Operation_Track = 6;
        public const long Operation_TrackUp = 7;

        public static long GetOperationIdByMenuBar(IDynamicFormView view, BarItem item)
        {
            return item.OperationId;
        }
    }
}

namespace Kingdee.BOS.Core.List
{
    public interface IListView : Kingdee.BOS.Core.DynamicForm.IDynamicFormView
    {
        LayoutInfo BillLayoutInfo { get; }
    }
}

namespace Kingdee.BOS.Core.Metadata.FormElement
{
    public class LayoutInfo
    {
        private readonly FormAppearance appearance = new FormAppearance();

        public FormAppearance GetFormAppearance()
        {
            return this.appearance;
        }
    }

    public class FormAppearance
    {
        public MenuBar ListMenu { get; } = new MenuBar();
    }

    /// <summary>
    /// A control's appearance in the layout.
    /// </summary>
    public class Appearance
    {
        public string Key { get; set; }
    }
}

namespace Kingdee.BOS.Core.Metadata.BarElement
{
    public class MenuBar
    {
        public List<BarItem> BarItems { get; } = new List<BarItem>();
    }

    /// <summary>
    /// A menu item and the operation that it is bound to.
    /// </summary>
    public class BarItem
    {
        public string Key { get; set; }
        public string Text { get; set; }
        public long OperationId { get; set; }
    }
}
