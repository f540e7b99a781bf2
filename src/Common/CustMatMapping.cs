/*
 * Static helpers for customer-material mapping on bills. GetSalBaseDataCtrolType builds a
 * dictionary of org-control flags keyed by form id, and GetMapIdFilter reads it to decide which
 * use-org conditions to add, so the dictionary must be fetched first and passed in.
 * SetMaterialIdAndAuxpropIdByCustMatId writes the material and aux property that a mapping
 * resolves to onto a bill row. SetRelativeCodeByMaterialId goes the other way and picks a customer
 * material code for a material. The class holds no state; every method works only through its
 * arguments and the bill view.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.List.PlugIn;
using Kingdee.BOS.Core.List.PlugIn.Args;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.BarElement;
using Kingdee.BOS.Core.Metadata.ConvertElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Util;
using Kingdee.K3.BD.ServiceHelper;
using Kingdee.K3.Core.SCM;
using Kingdee.K3.Core.SCM.Args;
using Kingdee.K3.Core.SCM.SAL;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.K3.BD.Business.PlugIn.Common
{
    public class CustMatMapping
    {
        /// <summary>
        /// 取 基础资料字段 的 排他权限状态
        /// </summary>
        /// <param name="ctx">上下文</param>
        public static Dictionary<string, bool> GetSalBaseDataCtrolType(Context ctx)
        {
            // These three form ids are the keys that GetMapIdFilter later looks up in the returned
            // dictionary.
            List<string> idList = new List<string> {
                "BD_MATERIAL",
                "BD_Customer",
                "Sal_CustMatMappingView"
            };
            Dictionary<string, int> ctrolTypeList = BDCommonServiceHelper.GetBaseDataControlType(ctx, idList);

            Dictionary<string, bool> dic = new Dictionary<string, bool>();
            foreach (string item in ctrolTypeList.Keys)
            {
                // A control type of 2 or 3 maps to true and any other value to false; a form the
                // service does not return is absent from the dictionary.
                dic[item] = ctrolTypeList[item] == 2 || ctrolTypeList[item] == 3;
            }

            return dic;
        }

        /// <summary>
        /// 获取条码过滤条件字符串
        /// </summary>
        /// <param name="mainOrgId">条码所属组织</param>
        /// <param name="custId">客户ID</param>
        /// <param name="materialId">物料ID</param>
        /// <param name="baseDataNeedOrgCtrl">基础资料是否需要组织控制</param>
        public static string GetMapIdFilter(long mainOrgId, long custId, long materialId, Dictionary<string, bool> baseDataNeedOrgCtrl)
        {
            bool needOrgCtrl = false;
            // Every filter starts with the effective flag and ends with a customer clause, so each
            // fragment ending in And is always followed by another condition.
            string filterString = " FEFFECTIVE='1' And ";

            // TryGetValue leaves needOrgCtrl false when the key is missing, so an absent form adds
            // no use-org condition.
            baseDataNeedOrgCtrl.TryGetValue("Sal_CustMatMappingView", out needOrgCtrl);
            filterString += needOrgCtrl ? $" FUseOrgId={mainOrgId} And " : "";

            // With a material given, the filter pins that material and skips the material org
            // check; e.g. mainOrgId 100, custId 5, materialId 8 and only the mapping view
            // controlled gives FEFFECTIVE='1' And FUseOrgId=100 And FMATERIALID=8 AND
            // (FCUSTOMERID=0 Or FCUSTOMERID=master id of customer 5).
            if (materialId > 0)
            {
                baseDataNeedOrgCtrl.TryGetValue("BD_Customer", out needOrgCtrl);
                // Rows with customer 0 match any customer; otherwise the customer id is translated
                // to its master id before the comparison.
                filterString += $"FMATERIALID={materialId} AND (FCUSTOMERID=0 Or FCUSTOMERID=(SELECT FMasterId FROM t_bd_Customer WHERE FCustID={custId}))";
            }
            else
            {
                // Without a material, materials are narrowed to those whose use org is mainOrgId
                // only when BD_MATERIAL is flagged.
                baseDataNeedOrgCtrl.TryGetValue("BD_MATERIAL", out needOrgCtrl);
                if (needOrgCtrl)
                {
                    filterString += $" FMATERIALID IN ( SELECT FMATERIALID FROM t_bd_Material WHERE FUseOrgId = {mainOrgId} ) AND ";
                }
                baseDataNeedOrgCtrl.TryGetValue("BD_Customer", out needOrgCtrl);
                filterString += $" (FCUSTOMERID=0 Or FCUSTOMERID=(SELECT FMasterId FROM t_bd_Customer WHERE FCustID={custId}))";
            }
            return filterString;
        }

        /// <summary>
        /// 获取条码过滤条件字符串
        /// </summary>
        /// <param name="mainOrgId">条码所属组织</param>
        /// <param name="custIds">客户ID</param>
        /// <param name="materialId">物料ID</param>
        /// <param name="baseDataNeedOrgCtrl">基础资料是否需要组织控制</param>
        public static string GetMapIdFilter(long mainOrgId, List<long> custIds, long materialId, Dictionary<string, bool> baseDataNeedOrgCtrl)
        {
            // Builds the same filter as the single-customer overload, but the customer ids are
            // joined with commas into an IN list, e.g. [5, 7] gives FCustID in(5,7).
            bool needOrgCtrl = false;
            string filterString = " FEFFECTIVE='1' And ";

            baseDataNeedOrgCtrl.TryGetValue("Sal_CustMatMappingView", out needOrgCtrl);
            filterString += needOrgCtrl ? $" FUseOrgId={mainOrgId} And " : "";

            if (materialId > 0)
            {
                baseDataNeedOrgCtrl.TryGetValue("BD_Customer", out needOrgCtrl);
                filterString += $@"FMATERIALID={materialId} AND (FCUSTOMERID=0 Or FCUSTOMERID in 
                                                             (SELECT FMasterId FROM t_bd_Customer WHERE FCustID in({string.Join(",", custIds)})))";
            }
            else
            {
                baseDataNeedOrgCtrl.TryGetValue("BD_MATERIAL", out needOrgCtrl);
                if (needOrgCtrl)
                {
                    filterString += $" FMATERIALID IN ( SELECT FMATERIALID FROM t_bd_Material WHERE FUseOrgId = {mainOrgId} ) AND ";
                }
                baseDataNeedOrgCtrl.TryGetValue("BD_Customer", out needOrgCtrl);
                filterString += $" (FCUSTOMERID=0 Or FCUSTOMERID in (SELECT FMasterId FROM t_bd_Customer WHERE FCustID in ({string.Join(",", custIds)}))) ";
            }
            return filterString;
        }

        /// <summary>
        /// 设置物料和辅助属性（eg:条形码，客户）
        /// </summary>
        public static void SetMaterialIdAndAuxpropIdByCustMatId(AbstractBillPlugIn billPlugin, CustomerMaterialMappingArgs args)
        {
            //取当前行物料，辅助属性
            CustomerMaterialResult result = SCMServiceHelperForBD.GetCustomMaterialInfo(billPlugin.Context, args);
            // A null result leaves the row untouched.
            if (result != null)
            {
                DynamicObject material = billPlugin.View.Model.GetValue(args.MaterialIdKey, args.Row) as DynamicObject;
                // An empty material field counts as id 0, so a result without a material on an
                // empty row writes nothing.
                long lastmaterialId = material != null ? Convert.ToInt64(material["id"]) : 0;

                // Writing the material and running the field update service happen only when the
                // material actually changes.
                if (lastmaterialId != result.FMaterialId)
                {
                    // A result id that is not positive is written as 0, which clears the material.
                    billPlugin.View.Model.SetValue(args.MaterialIdKey, result.FMaterialId > 0 ?result.FMaterialId : 0, args.Row);
                    billPlugin.View.InvokeFieldUpdateService(args.MaterialIdKey, args.Row);
                }

                // The aux property is set after the material update and only when the mapping
                // supplies a positive id; otherwise the row keeps whatever value it already has.
                if (result.FAuxpropId > 0)
                {
                    billPlugin.View.Model.SetValue(args.AuxpropIdKey, result.FAuxpropId, args.Row);
                }
            }
        }

        /// <summary>
        /// 设置客户物料
        /// </summary>
        public static void SetRelativeCodeByMaterialId(AbstractBillPlugIn billPlugin, string CustMatCodeKey, long materialId, long customerId, long saleOrgId, int row)
        {
            List<CustomerMaterialResult> custMatInfoList = SCMServiceHelperForBD.GetRelativeCodeByMaterial(billPlugin.Context, materialId, customerId, saleOrgId);

            // Pick order: the first entry flagged FDefCarry, else the first with a customer id
            // above 0, else the first entry; e.g. entries A (no flag, customer 0) and B (no flag,
            // customer 9) yield B.
            if (custMatInfoList.Count > 0)
            {
                string defCustMatNumber = "";

                foreach (CustomerMaterialResult custMatInfo in custMatInfoList)
                {
                    if (custMatInfo.FDefCarry)
                    {
                        defCustMatNumber = custMatInfo.Fid;
                        break;
                    }
                }

                // A flagged entry whose Fid the helper treats as empty also falls through to the
                // customer-id pass.
                if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(defCustMatNumber))
                {

                    foreach (CustomerMaterialResult custMatInfo in custMatInfoList)
                    {
                        if (custMatInfo.FCustId > 0)
                        {
                            defCustMatNumber = custMatInfo.Fid;
                            break;
                        }
                    }
                }

                if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(defCustMatNumber))
                {
                    defCustMatNumber = custMatInfoList[0].Fid;
                }

                billPlugin.View.Model.SetValue(CustMatCodeKey, defCustMatNumber, row);
            }
            else
            {
                // With no mapping found, the code on that row is cleared.
                billPlugin.View.Model.SetValue(CustMatCodeKey, null, row);
            }
        }

        /// <summary>
        /// 设置客户物料
        /// </summary>
        public static void SetRelativeCodeByMaterialId(AbstractBillPlugIn billPlugin, string CustMatCodeKey, long materialId, List<long> customerId, long saleOrgId, int row)
        {
            List<CustomerMaterialResult> custMatInfoList = SCMServiceHelperForBD.GetRelativeCodeByMaterial(billPlugin.Context, materialId, customerId, saleOrgId);

            // Unlike the single-customer overload, FDefCarry is not consulted: the first entry
            // with a customer id above 0 wins, else the first entry.
            if (custMatInfoList.Count > 0)
            {
                string defCustMatNumber = "";
                foreach (CustomerMaterialResult custMatInfo in custMatInfoList)
                {
                    if (custMatInfo.FCustId > 0)
                    {
                        defCustMatNumber = custMatInfo.Fid;
                        break;
                    }
                }
                if (ObjectUtils.IsNullOrEmptyOrWhiteSpace(defCustMatNumber))
                {
                    defCustMatNumber = custMatInfoList[0].Fid;
                }

                billPlugin.View.Model.SetValue(CustMatCodeKey, defCustMatNumber, row);
            }
            else
            {
                // An empty result clears the field on that row.
                billPlugin.View.Model.SetValue(CustMatCodeKey, null, row);
            }
        }
    }
}
