// Stand-in for the host platform's services, not the real ones: each reads the data that the host's
// side put on the Context.
using Kingdee.BOS;
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.K3.Core.SCM.Args;
using Kingdee.K3.Core.SCM.SAL;
using System.Collections.Generic;
using System.Linq;

namespace Kingdee.BOS.Core.Metadata.ConvertElement
{
    /// <summary>
    /// A target form that a push can go to.
    /// </summary>
    public class ConvertBillElement
    {
        public string FormID { get; set; }
    }
}

namespace Kingdee.BOS.Core.BusinessFlow
{
    public class FlowElement
    {
        public string Id { get; set; }
        public List<LineElement> Lines { get; } = new List<LineElement>();
    }

    /// <summary>
    /// A line of a business flow, from one form to another.
    /// </summary>
    public class LineElement
    {
        public string SourceFormId { get; set; }
        public string TargetFormId { get; set; }
    }
}

namespace Kingdee.BOS.ServiceHelper
{
    public static class BusinessFlowServiceHelper
    {
        /// <summary>
        /// Each business flow holding a line from the source form to the target form, with those
        /// lines; a null target matches none.
        /// </summary>
        public static Dictionary<FlowElement, List<LineElement>> LoadALinkToBFlows(Context ctx, string sourceFormId, string targetFormId)
        {
            Dictionary<FlowElement, List<LineElement>> flows = new Dictionary<FlowElement, List<LineElement>>();
            foreach (FlowElement flow in ctx.BusinessFlows)
            {
                List<LineElement> lines = flow.Lines.Where(l => targetFormId != null && l.SourceFormId == sourceFormId && l.TargetFormId == targetFormId).ToList();
                if (lines.Count > 0)
                {
                    flows[flow] = lines;
                }
            }
            return flows;
        }
    }
}

namespace Kingdee.K3.Core.SCM.Args
{
    public class CustomerMaterialMappingArgs
    {
        /// <summary>
        /// The id of the customer-material mapping.
        /// </summary>
        public string CustMatId { get; set; }
        public string MaterialIdKey { get; set; }
        public string AuxpropIdKey { get; set; }
        public int Row { get; set; }
    }
}

namespace Kingdee.K3.Core.SCM.SAL
{
    /// <summary>
    /// A customer-material mapping; customer 0 maps the material for every customer.
    /// </summary>
    public class CustomerMaterialResult
    {
        public string Fid { get; set; }
        public long FCustId { get; set; }
        public long FMaterialId { get; set; }
        public long FAuxpropId { get; set; }
        public bool FDefCarry { get; set; }
        public long FSaleOrgId { get; set; }
    }
}

namespace Kingdee.K3.BD.ServiceHelper
{
    public static class BDCommonServiceHelper
    {
        /// <summary>
        /// The control type of each asked form that the data holds; others are absent.
        /// </summary>
        public static Dictionary<string, int> GetBaseDataControlType(Context ctx, List<string> formIds)
        {
            return formIds.Where(ctx.BaseDataControlTypes.ContainsKey).ToDictionary(id => id, id => ctx.BaseDataControlTypes[id]);
        }
    }

    public static class SCMServiceHelperForBD
    {
        public static CustomerMaterialResult GetCustomMaterialInfo(Context ctx, CustomerMaterialMappingArgs args)
        {
            return ctx.CustomerMaterials.FirstOrDefault(m => m.Fid == args.CustMatId);
        }

        public static List<CustomerMaterialResult> GetRelativeCodeByMaterial(Context ctx, long materialId, long customerId, long saleOrgId)
        {
            return GetRelativeCodeByMaterial(ctx, materialId, new List<long> { customerId }, saleOrgId);
        }

        /// <summary>
        /// The mappings of the material in the sales organisation that are for one of the customers
        /// or for every customer, in the order stored.
        /// </summary>
        public static List<CustomerMaterialResult> GetRelativeCodeByMaterial(Context ctx, long materialId, List<long> customerIds, long saleOrgId)
        {
            return ctx.CustomerMaterials.Where(m => m.FMaterialId == materialId && m.FSaleOrgId == saleOrgId && (m.FCustId == 0 || customerIds.Contains(m.FCustId))).ToList();
        }
    }
}
