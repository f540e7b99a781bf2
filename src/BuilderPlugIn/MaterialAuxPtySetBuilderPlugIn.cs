/*
 * Turns on the filter row for the control keyed FAllData while the form builds its controls, then
 * lets the base builder finish creating that control.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;

namespace Kingdee.K3.BD.Business.PlugIn.BuilderPlugIn
{
    /// <summary>
    /// 物料辅助属性列表显示全部数据
    /// </summary>
    public class MaterialAuxPtySetBuilderPlugIn : AbstractDynamicWebFormBuilderPlugIn
    {
        public override void CreateControl(CreateControlEventArgs e)
        {
            if (e.ControlAppearance.Key == "FAllData")
            {
                e.Control.Put("showFilterRow", true);
            }
            base.CreateControl(e);
        }
    }
}
