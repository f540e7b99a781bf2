/*
 * Runs the list plug-in and the control builder as the host would and checks what they change.
 * `OpenList` builds a purchase-order list with a menu item per kept operation plus one for
 * operation 99, and three flows on the context. FORPUSH is set only when given. Every test calls
 * `PrepareFilterParameter` before `AfterBindData` or `OnShowConvertOpForm`, and compares filter
 * text, menu visibility and text, and the offered push targets with exact expected values.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.K3.BD.Business.PlugIn.BuilderPlugIn;
using Kingdee.K3.BD.Business.PlugIn.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Kingdee.K3.BD.Business.PlugIn.Tests
{
    public class ListPlugInTests
    {
        /// <summary>
        /// In push mode these operations' items are expected to stay visible while others, such as
        /// 99, are hidden.
        /// </summary>
        private static readonly long[] KeptOperations =
        {
            FormOperation.Operation_Push, FormOperation.Operation_Filter, FormOperation.Operation_Close, FormOperation.Operation_Refresh,
            FormOperation.Operation_View, FormOperation.Operation_Track, FormOperation.Operation_TrackUp
        };

        /// <summary>
        /// Opens a purchase-order list as the host does, with FORPUSH when given, a menu item for
        /// each kept operation and one for operation 99, and flows from the list's form to AP_Payable
        /// (F1) and AR_receivable (F'2).
        /// </summary>
        private static HideMainBarMenuList OpenList(object forPush)
        {
            Context ctx = new Context();
            // F'2 has a quote in its id, so the filter must show it doubled as 'F''2'. F3 starts
            // from the sales order, not the list's form, so it must never appear.
            ctx.BusinessFlows.Add(Flow("F1", "PUR_PurchaseOrder", "AP_Payable"));
            ctx.BusinessFlows.Add(Flow("F'2", "PUR_PurchaseOrder", "AR_receivable"));
            ctx.BusinessFlows.Add(Flow("F3", "SAL_SaleOrder", "AP_Payable"));
            DynamicFormView view = new DynamicFormView();
            view.OpenParameter.FormId = "PUR_PurchaseOrder";
            if (forPush != null)
            {
                view.OpenParameter.SetCustomParameter("FORPUSH", forPush);
            }
            // Operation 99 is added as the one item outside the kept set.
            foreach (long op in KeptOperations.Append(99))
            {
                view.BillLayoutInfo.GetFormAppearance().ListMenu.BarItems.Add(new BarItem { Key = "op" + op, Text = "Op" + op, OperationId = op });
            }
            return new HideMainBarMenuList { Context = ctx, View = view };
        }

        private static FlowElement Flow(string id, string sourceFormId, string targetFormId)
        {
            FlowElement flow = new FlowElement { Id = id };
            flow.Lines.Add(new LineElement { SourceFormId = sourceFormId, TargetFormId = targetFormId });
            return flow;
        }

        [Fact]
        public void J1_FilterRowOnlyOnAllDataGrid()
        {
            MaterialAuxPtySetBuilderPlugIn plugIn = new MaterialAuxPtySetBuilderPlugIn();
            CreateControlEventArgs allData = new CreateControlEventArgs { ControlAppearance = new Appearance { Key = "FAllData" } };
            // A control with another key must come back with no properties at all.
            CreateControlEventArgs other = new CreateControlEventArgs { ControlAppearance = new Appearance { Key = "FList" } };
            plugIn.CreateControl(allData);
            plugIn.CreateControl(other);
            Assert.Equal(true, allData.Control["showFilterRow"]);
            Assert.Empty(other.Control);
        }

        /// <summary>
        /// Mode 1 joins its clause onto the existing filter with " AND ". With "3" and an empty
        /// filter, no AND leads. Mode 5 has no flow here, so only the status clause is added. No
        /// FORPUSH leaves the filter as given. The flow list always ends with ' '.
        /// </summary>
        [Theory]
        [InlineData(1, "FBillNo<>''", "FBillNo<>'' AND  FDocumentStatus='C' AND   FBFLowId in ( 'F1',' ')")]
        [InlineData("3", "", "  FDocumentStatus='C' AND   FBFLowId in ( 'F''2',' ')")]
        [InlineData(5, null, "  FDocumentStatus='C'")]
        [InlineData(null, "FBillNo<>''", "FBillNo<>''")]
        public void J2_PushModeFilterKeepsApprovedRecordsOfTheModesFlows(object forPush, string filter, string expected)
        {
            FilterArgs args = new FilterArgs { FilterString = filter };
            OpenList(forPush).PrepareFilterParameter(args);
            Assert.Equal(expected, args.FilterString);
        }

        [Theory]
        [InlineData(2, false, "付款")]
        [InlineData(null, true, "Op1")]
        public void J3_PushModeHidesOtherMenuItemsAndRenamesPush(object forPush, bool otherVisible, string pushText)
        {
            HideMainBarMenuList plugIn = OpenList(forPush);
            plugIn.PrepareFilterParameter(new FilterArgs());
            plugIn.AfterBindData(EventArgs.Empty);
            Assert.Equal(otherVisible, plugIn.View.GetMainBarItem("op99").Visible);
            Assert.All(KeptOperations, op => Assert.True(plugIn.View.GetMainBarItem("op" + op).Visible));
            Assert.Equal(pushText, plugIn.View.GetMainBarItem("op1").Text);
            Assert.Equal("Op2", plugIn.View.GetMainBarItem("op2").Text);
        }

        [Theory]
        [InlineData(1, "生成应付单", "AP_Payable")]
        [InlineData(2, "付款", "AP_PAYBILL,AP_REFUNDBILL")]
        [InlineData(3, "生成应收单", "AR_receivable")]
        [InlineData(4, "收款", "AR_RECEIVEBILL")]
        [InlineData(5, "生成采购发票", "IV_PURCHASEIC,IV_PURCHASEOC,IV_PUREXPINV")]
        [InlineData(6, "生成销售发票", "IV_SALESIC,IV_SALESOC")]
        public void J3_J4_EachPushModeRenamesPushAndOffersItsFinanceForms(int forPush, string pushText, string targets)
        {
            HideMainBarMenuList plugIn = OpenList(forPush);
            ShowConvertOpFormEventArgs args = Push(FormOperationEnum.Push, AllTargets);
            plugIn.PrepareFilterParameter(new FilterArgs());
            plugIn.AfterBindData(EventArgs.Empty);
            plugIn.OnShowConvertOpForm(args);
            Assert.Equal(pushText, plugIn.View.GetMainBarItem("op1").Text);
            Assert.Equal(targets, string.Join(",", args.Bills.Select(b => b.FormID)));
        }

        private const string AllTargets = "STK_InStock,AP_Payable,AP_PAYBILL,AP_REFUNDBILL,AR_receivable,AR_RECEIVEBILL,IV_PURCHASEIC,IV_PURCHASEOC,IV_PUREXPINV,IV_SALESIC,IV_SALESOC";

        private static ShowConvertOpFormEventArgs Push(FormOperationEnum operation, string targets)
        {
            // `RemoveEmptyEntries` turns an empty string into an empty list instead of one blank
            // form id.
            List<ConvertBillElement> bills = targets.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => new ConvertBillElement { FormID = id }).ToList();
            return new ShowConvertOpFormEventArgs { ConvertOperation = operation, Bills = bills };
        }

        [Theory]
        [InlineData(5, FormOperationEnum.Draw, AllTargets)]
        [InlineData(null, FormOperationEnum.Push, AllTargets)]
        [InlineData(1, FormOperationEnum.Push, "")]
        public void J4_NoRestrictionOutsidePushModeOrOnEmptyTargets(object forPush, FormOperationEnum operation, string targets)
        {
            HideMainBarMenuList plugIn = OpenList(forPush);
            ShowConvertOpFormEventArgs args = Push(operation, targets);
            // The original list is kept to check afterwards that the plug-in didn't swap in a new
            // one.
            List<ConvertBillElement> offered = args.Bills;
            plugIn.PrepareFilterParameter(new FilterArgs());
            plugIn.OnShowConvertOpForm(args);
            Assert.Same(offered, args.Bills);
            Assert.Equal(targets, string.Join(",", args.Bills.Select(b => b.FormID)));
        }
    }
}
