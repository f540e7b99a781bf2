// Stand-in for the host platform, not the real one: the account context, data objects and
// utilities that the plug-ins use.
using Kingdee.BOS.Core.BusinessFlow;
using Kingdee.K3.Core.SCM.SAL;
using System.Collections;
using System.Collections.Generic;

namespace Kingdee.BOS
{
    /// <summary>
    /// The account context. Its lists stand for the account's database, which the services read.
    /// </summary>
    public class Context
    {
        public List<FlowElement> BusinessFlows { get; } = new List<FlowElement>();
        public Dictionary<string, int> BaseDataControlTypes { get; } = new Dictionary<string, int>();
        public List<CustomerMaterialResult> CustomerMaterials { get; } = new List<CustomerMaterialResult>();
    }

    /// <summary>
    /// A control's properties as sent to the client.
    /// </summary>
    public class JSONObject : Dictionary<string, object>
    {
        public void Put(string name, object value)
        {
            this[name] = value;
        }
    }
}

namespace Kingdee.BOS.Orm.DataEntity
{
    /// <summary>
    /// A data record whose properties are read by name.
    /// </summary>
    public class DynamicObject : Dictionary<string, object>
    {
    }
}

namespace Kingdee.BOS.Resource
{
    public enum SubSystemType
    {
        FIN
    }

    public static class ResManager
    {
        /// <summary>
        /// Gives back the text: the stand-in has no translations.
        /// </summary>
        public static string LoadKDString(string text, string id, SubSystemType subSystem)
        {
            return text;
        }
    }
}

namespace Kingdee.BOS.Util
{
    public static class ObjectUtils
    {
        public static bool IsNullOrEmpty(object value)
        {
            return value == null || value as string == "" || (value as ICollection)?.Count == 0;
        }

        public static bool IsNullOrEmptyOrWhiteSpace(object value)
        {
            return IsNullOrEmpty(value) || (value is string text && text.Trim().Length == 0);
        }
    }
}
