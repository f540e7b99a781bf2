/*
 * Drives the plug-ins through a scripted session and prints one labelled result per step, J1 to
 * J8. The list steps share `ctx`, whose business flows, control types and customer-material
 * mappings are read by the services the plug-ins call. That data is therefore added to `ctx`
 * before the call that reads it. `listView` carries the FORPUSH parameter and the menu through all
 * list events, which are fired in the same order the tests use: filter, then bind, then push. The
 * bill steps write into `billView`'s model row 0, and later steps read back what earlier ones set.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.K3.BD.Business.PlugIn.BuilderPlugIn;
using Kingdee.K3.BD.Business.PlugIn.Common;
using Kingdee.K3.Core.SCM.Args;
using Kingdee.K3.Core.SCM.SAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.K3.BD.Business.PlugIn.Example
{
    /// <summary>
    /// Plays the host platform's part: builds controls, opens a list and a sales bill with the
    /// plug-ins, fires their events and prints what the plug-ins made of its sample records.
    /// The first argument, when given, is the FORPUSH value that the list is opened with.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// `AbstractBillPlugIn` is abstract, so this empty subclass is what gives an instance with
        /// `Context` and `View` to hand to the mapping helpers.
        /// </summary>
        private class SaleBillPlugIn : AbstractBillPlugIn
        {
        }

        public static void Main(string[] args)
        {
            // Only the first argument counts; with none, `forPush` stays null and the list is
            // opened without FORPUSH, which the tests expect to leave filter, menu and push
            // targets untouched.
            string forPush = args.Length > 0 ? args[0] : null;
            Context ctx = new Context();

            Console.WriteLine("J1 controls built:");
            foreach (string key in new[] { "FAllData", "FMaterialId" })
            {
                // Each control starts with `visible` already set, so the printout shows what the
                // builder adds beside an existing property; the tests expect `showFilterRow=true`
                // on the `FAllData` grid and nothing added to other controls.
                CreateControlEventArgs control = new CreateControlEventArgs { ControlAppearance = new Appearance { Key = key } };
                control.Control.Put("visible", true);
                new MaterialAuxPtySetBuilderPlugIn().CreateControl(control);
                Console.WriteLine("  " + key + ": " + string.Join(", ", control.Control.Select(p => p.Key + "=" + p.Value)));
            }

            // Purchase documents go to payables, payments and purchase invoices; sales documents to the rest.
            string formId = forPush == "3" || forPush == "4" || forPush == "6" ? "SAL_SaleOrder" : "PUR_PurchaseOrder";
            // One flow per line, from the form in slot 1 to the form in slot 2, so each purchase
            // or sales list finds a flow to its finance form when the plug-in asks for flows from
            // the list's form to the mode's target.
            foreach (string[] line in new[] { new[] { "PUR_AP", "PUR_PurchaseOrder", "AP_Payable" }, new[] { "PUR_IV", "PUR_PurchaseOrder", "IV_PURCHASEIC" }, new[] { "SAL_AR", "SAL_SaleOrder", "AR_receivable" } })
            {
                FlowElement flow = new FlowElement { Id = line[0] };
                flow.Lines.Add(new LineElement { SourceFormId = line[1], TargetFormId = line[2] });
                ctx.BusinessFlows.Add(flow);
            }
            // The same object serves as form view and list view, since `DynamicFormView`
            // implements `IListView` and the plug-in's `ListView` cast then succeeds.
            DynamicFormView listView = new DynamicFormView();
            listView.OpenParameter.FormId = formId;
            if (forPush != null)
            {
                // The value stays a string here; the tests pass FORPUSH both as an int and as the
                // string "3" and expect the same handling.
                listView.OpenParameter.SetCustomParameter("FORPUSH", forPush);
            }
            // This is the list `GetMainBarItem` takes a control's text from, so each item added
            // below later shows up as a menu control.
            List<BarItem> items = listView.BillLayoutInfo.GetFormAppearance().ListMenu.BarItems;
            // Operations 100 and 101 are not among the operations the tests keep, so in push mode
            // these two items are expected to print as hidden.
            items.Add(new BarItem { Key = "tbNew", Text = "新增", OperationId = 100 });
            items.Add(new BarItem { Key = "tbDelete", Text = "删除", OperationId = 101 });
            // Going by J3, in push mode this item keeps its visibility but gets the mode's text
            // instead of its own.
            items.Add(new BarItem { Key = "tbPush", Text = "下推", OperationId = FormOperation.Operation_Push });
            items.Add(new BarItem { Key = "tbFilter", Text = "过滤", OperationId = FormOperation.Operation_Filter });
            items.Add(new BarItem { Key = "tbRefresh", Text = "刷新", OperationId = FormOperation.Operation_Refresh });
            items.Add(new BarItem { Key = "tbTrack", Text = "下查", OperationId = FormOperation.Operation_Track });
            HideMainBarMenuList list = new HideMainBarMenuList { Context = ctx, View = listView };

            // The filter starts non-empty so a push mode's clause is seen joined with " AND " onto
            // it rather than standing alone.
            FilterArgs filter = new FilterArgs { FilterString = "FBillTypeID<>''" };
            list.PrepareFilterParameter(filter);
            Console.WriteLine("J2 list of " + formId + ", FORPUSH " + (forPush ?? "not set") + ", filter:" + filter.FilterString);
            list.AfterBindData(EventArgs.Empty);
            Console.WriteLine("J3 menu:");
            foreach (BarItem item in items)
            {
                // The first call builds the control, visible by default and with the item's text,
                // and caches it; the plug-in's changes in `AfterBindData` land on these cached
                // controls.
                BarItemControl control = listView.GetMainBarItem(item.Key);
                Console.WriteLine("  " + item.Key + ": " + (control.Visible ? "visible" : "hidden") + ", " + control.Text);
            }
            ShowConvertOpFormEventArgs push = new ShowConvertOpFormEventArgs
            {
                ConvertOperation = FormOperationEnum.Push,
                Bills = new[] { "AP_Payable", "AP_PAYBILL", "AR_receivable", "IV_PURCHASEIC", "IV_SALESIC", "STK_InStock" }.Select(id => new ConvertBillElement { FormID = id }).ToList()
            };
            // Outside push mode, or for a draw, the tests expect the offered list to be left as
            // the same instance; in a push mode it is narrowed to that mode's finance forms.
            list.OnShowConvertOpForm(push);
            Console.WriteLine("J4 push targets: " + string.Join(", ", push.Bills.Select(b => b.FormID)));

            // Going by J5, control types 2 and 3 read as needing organisation control and type 1
            // as not.
            ctx.BaseDataControlTypes["BD_MATERIAL"] = 2;
            ctx.BaseDataControlTypes["BD_Customer"] = 1;
            ctx.BaseDataControlTypes["Sal_CustMatMappingView"] = 3;
            // CM-ALL has customer 0, so it maps material 5 for every customer; CM-7 and CM-7-DEF
            // are for customer 7 only, and CM-7-DEF is the default-carry one.
            ctx.CustomerMaterials.Add(new CustomerMaterialResult { Fid = "CM-ALL", FMaterialId = 5, FSaleOrgId = 1 });
            ctx.CustomerMaterials.Add(new CustomerMaterialResult { Fid = "CM-7", FCustId = 7, FMaterialId = 5, FAuxpropId = 9, FSaleOrgId = 1 });
            ctx.CustomerMaterials.Add(new CustomerMaterialResult { Fid = "CM-7-DEF", FCustId = 7, FMaterialId = 5, FSaleOrgId = 1, FDefCarry = true });
            Dictionary<string, bool> needOrgCtrl = CustMatMapping.GetSalBaseDataCtrolType(ctx);
            Console.WriteLine("J5 needs organisation control: " + string.Join(", ", needOrgCtrl.Select(p => p.Key + "=" + p.Value)));
            // In the tests' filter shape, material 5 adds FMATERIALID=5 and customer 7 is matched
            // through its master id, with FCUSTOMERID=0 keeping the every-customer mappings.
            Console.WriteLine("J6 filter, customer 7, material 5:" + CustMatMapping.GetMapIdFilter(1, 7, 5, needOrgCtrl));
            Console.WriteLine("J6 filter, customers 7 and 8, any material:" + CustMatMapping.GetMapIdFilter(1, new List<long> { 7, 8 }, 0, needOrgCtrl));

            DynamicFormView billView = new DynamicFormView();
            SaleBillPlugIn bill = new SaleBillPlugIn { Context = ctx, View = billView };
            // A long sets a base-data field, so row 0 reads back as record 3, unlike the 5 that
            // CM-7 maps to.
            billView.Model.SetValue("FMaterialId", 3L, 0);
            // As in J7's first case, material 3 differs from CM-7's 5, so material becomes 5, the
            // auxiliary property 9, and one field update is recorded.
            CustMatMapping.SetMaterialIdAndAuxpropIdByCustMatId(bill, new CustomerMaterialMappingArgs { CustMatId = "CM-7", MaterialIdKey = "FMaterialId", AuxpropIdKey = "FAuxPropId", Row = 0 });
            Console.WriteLine("J7 row 0 from mapping CM-7: material " + IdOf(billView.Model.GetValue("FMaterialId", 0))
                + ", auxiliary property " + IdOf(billView.Model.GetValue("FAuxPropId", 0))
                + ", field updates: " + string.Join(", ", billView.FieldUpdates.Select(u => u.Key + "@" + u.Row)));
            // Material 5 in organisation 1 returns CM-ALL, CM-7 and CM-7-DEF in stored order; for
            // one customer J8 expects the default-carry one, CM-7-DEF.
            CustMatMapping.SetRelativeCodeByMaterialId(bill, "FCustMatId", 5, 7, 1, 0);
            Console.WriteLine("J8 customer material code, customer 7: " + billView.Model.GetValue("FCustMatId", 0));
            // With a customer list, J8 expects the first customer-specific mapping, CM-7, ahead of
            // both default-carry and every-customer ones.
            CustMatMapping.SetRelativeCodeByMaterialId(bill, "FCustMatId", 5, new List<long> { 7, 8 }, 1, 0);
            Console.WriteLine("J8 customer material code, customers 7 and 8: " + billView.Model.GetValue("FCustMatId", 0));
        }

        /// <summary>
        /// Base-data values read back as a record holding its id; a text value or an empty field
        /// gives null.
        /// </summary>
        private static object IdOf(object value)
        {
            return (value as DynamicObject)?["id"];
        }
    }
}
