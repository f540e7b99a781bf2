/*
 * Puts a document list into a push-only mode when it is opened with a FORPUSH custom parameter.
 * PrepareFilterParameter reads that parameter through GetCustomerPara, which sets IsNeed, the push
 * menu caption, the flow target form and the allowed target forms. AfterBindData and
 * OnShowConvertOpForm then use that state to hide menu items and to drop push rules to other
 * forms; until IsNeed is true, both return without acting. The filter step also limits rows to
 * status C in push mode and to business flows linking this form to the target form.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Kingdee.K3.BD.Business.PlugIn.Common
{
    [Description("隐藏列表上的菜单插件")]
    public class HideMainBarMenuList : AbstractListPlugIn
    {
        /// <summary>
        /// Caption given to the push menu item, chosen by the FORPUSH value.
        /// </summary>
        public string ReNamePushMenu { get; set; }
        /// <summary>
        /// True once the list is opened with a FORPUSH parameter; it gates row filtering, menu
        /// hiding and push-rule narrowing.
        /// </summary>
        public bool IsNeed { get; set; }
        /// <summary>
        /// Target form ids a push may convert to; filled by GetCustomerPara and read when push
        /// rules are shown.
        /// </summary>
        private readonly List<string> ConvertFormList = new List<string>();
        /// <summary>
        /// Target form for the business-flow lookup; only FORPUSH values 1 and 3 set it.
        /// </summary>
        public string ShowNodeFOrmID { get; set; }
        public override void AfterBindData(System.EventArgs e)
        {
            // Depends on IsNeed set during filter preparation; while it is false, no menu item is
            // hidden.
            this.HideMainBarItemForConvert(this.View, this.ListView, IsNeed);
            base.AfterBindData(e);
        }

        public override void OnShowConvertOpForm(ShowConvertOpFormEventArgs e)
        {
            base.OnShowConvertOpForm(e);
            this.RemoveConverRule(e, IsNeed);
        }

        public override void PrepareFilterParameter(FilterArgs e)
        {
            base.PrepareFilterParameter(e);
            //初始化界面
            this.IsNeed = GetCustomerPara(View);
            string strSql = "  FDocumentStatus='C'";

            // In push mode only rows with document status C are listed; AND is inserted only when
            // a filter already exists.
            if (this.IsNeed)
            {
                if (!string.IsNullOrWhiteSpace(e.FilterString))
                {
                    e.FilterString += " AND";
                }
                e.FilterString += strSql;
            }
          
            //执行流程过虑
            List<string> flowIds = this.GetFlowIdFilter();
            // With no linked flows, no flow condition is added.
            if (flowIds.Count > 0)
            {
                // A single-space id is always appended so rows with a blank flow id also match;
                // quotes are doubled for SQL, e.g. flow F1 gives FBFLowId in ( 'F1',' ').
                flowIds.Add(" ");
                strSql = " FBFLowId in ( '" + string.Join("','", flowIds.Select(id => (id ?? string.Empty).Replace("'", "''"))) + "')";
                e.FilterString = string.IsNullOrWhiteSpace(e.FilterString) ? strSql : e.FilterString + " AND  " + strSql;
            }
        }

        /// <summary>
        /// Only push operations are narrowed; other convert operations, and any call outside push
        /// mode, keep every rule.
        /// </summary>
        protected void RemoveConverRule(ShowConvertOpFormEventArgs e, bool isHide = false)
        {
            if (!isHide)
            {
                return;
            }
            if (e.ConvertOperation == FormOperationEnum.Push)
            {
                e.Bills = this.GetBillsByConvertFormIDs(e);
            }

        }
        private List<ConvertBillElement> GetBillsByConvertFormIDs(ShowConvertOpFormEventArgs e)
        {
            List<ConvertBillElement> bills = e.Bills;
            if (!ObjectUtils.IsNullOrEmpty(bills))
            {
                // Only rules whose target FormID is in ConvertFormList remain, so with no target
                // ids every rule is dropped; null or empty lists are returned unchanged.
                bills = bills.Where(c => ConvertFormList.Contains(c.FormID)).ToList();
            }
            return bills;

        }
        protected bool GetCustomerPara(IDynamicFormView view)
        {
            // Any non-null value switches push mode on, whatever its number.
            object forPush = view.OpenParameter.GetCustomParameter("FORPUSH");

            bool isForPush = false;
            if (forPush != null)
            {
                isForPush = true;
                // A value outside 1 to 6 still returns true but adds no target ids and leaves the
                // caption and flow target unchanged.
                switch (Convert.ToInt32(forPush))
                {
                    case 1:
                        //即给应付模块直接下推
                        ReNamePushMenu = ResManager.LoadKDString("生成应付单", "001004000000541", SubSystemType.FIN);
                        this.ShowNodeFOrmID = "AP_Payable";
                        ConvertFormList.Add("AP_Payable");    //应付单

                        break;
                    case 3:
                        //即给应收模块直接下推
                        ReNamePushMenu = ResManager.LoadKDString("生成应收单", "001004000000542", SubSystemType.FIN);
                        this.ShowNodeFOrmID = "AR_receivable";
                        ConvertFormList.Add("AR_receivable"); //应收单

                        break;
                    case 4:
                        ReNamePushMenu = ResManager.LoadKDString("收款", "001004000000543", SubSystemType.FIN);
                        //即给 收款单
                        ConvertFormList.Add("AR_RECEIVEBILL");

                        break;
                    case 2:
                        ReNamePushMenu = ResManager.LoadKDString("付款", "001004000000544", SubSystemType.FIN);
                        //付款单
                        ConvertFormList.Add("AP_PAYBILL");
                        // This mode allows pushing to two target forms.
                        ConvertFormList.Add("AP_REFUNDBILL");


                        break;
                    case 5:
                        //采购发票
                        ReNamePushMenu = ResManager.LoadKDString("生成采购发票", "001004000000545", SubSystemType.FIN);

                        ConvertFormList.Add("IV_PURCHASEIC");
                        ConvertFormList.Add("IV_PURCHASEOC");
                        ConvertFormList.Add("IV_PUREXPINV");     //采购费用发票

                        break;
                    case 6:
                        //销售发票
                        ReNamePushMenu = ResManager.LoadKDString("生成销售发票", "001004000000546", SubSystemType.FIN);

                        ConvertFormList.Add("IV_SALESIC");
                        ConvertFormList.Add("IV_SALESOC");


                        break;
                }
            }
            return isForPush;
        }

        protected void HideMainBarItemForConvert(IDynamicFormView view, IListView listView, bool isHide = false)
        {
            if (!isHide)
            {
                return;
            }

            // Menu items whose operation is outside this set are hidden in push mode.
            List<long> validOps = new List<long>
            {
                FormOperation.Operation_Push,
                FormOperation.Operation_Filter,
                FormOperation.Operation_Close,
                FormOperation.Operation_Refresh,
                FormOperation.Operation_View,
                FormOperation.Operation_Track,
                FormOperation.Operation_TrackUp

            };


            var listMenu = listView.BillLayoutInfo.GetFormAppearance().ListMenu;


            foreach (var barItem in listMenu.BarItems)
            {
                var opid = FormOperation.GetOperationIdByMenuBar(view, barItem);

                if (!validOps.Contains(opid))
                {
                    view.GetMainBarItem(barItem.Key).Visible = false;
                }
                else if (opid.Equals(FormOperation.Operation_Push))
                {
                    view.GetMainBarItem(barItem.Key).Text = this.ReNamePushMenu;
                }
            }
        }

        #region  公共方法
        /// <summary>
        ///根据从来单据,和旧单据，获取流程  ID。
        /// </summary>
        /// <returns></returns>
        private List<string> GetFlowIdFilter()
        {
            // Looks up flows linking the list's form to ShowNodeFOrmID; only their ids are kept,
            // in key order.
            Dictionary<FlowElement, List<LineElement>> linkToBFlows =
                BusinessFlowServiceHelper.LoadALinkToBFlows(this.Context, this.ListView.OpenParameter.FormId, this.ShowNodeFOrmID);

            List<string> flowIds = new List<string>();

            foreach (var flow in linkToBFlows.Keys)
            {
                flowIds.Add(flow.Id);
            }

            return flowIds;
        }


        #endregion
    }
}
