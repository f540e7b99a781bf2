/*
 * Checks the customer-material helpers against data placed on a fresh `Context`: J5 for which base
 * data needs organisation control, J6 for the exact filter text, J7 for filling a row's material
 * and auxiliary property from a mapping id, and J8 for which mapping code a row gets. Each case
 * opens its own bill through `OpenBill`, so no data is shared between cases. Values are set and
 * read on row 0 of the view's model; field updates are counted on the concrete `DynamicFormView`.
 */
using Kingdee.BOS;
using Kingdee.BOS.Core.Bill.PlugIn;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.K3.BD.Business.PlugIn.Common;
using Kingdee.K3.Core.SCM.Args;
using Kingdee.K3.Core.SCM.SAL;
using System.Collections.Generic;
using Xunit;

namespace Kingdee.K3.BD.Business.PlugIn.Tests
{
    public class CustMatMappingTests
    {
        /// <summary>
        /// An empty subclass is needed because `AbstractBillPlugIn` is abstract.
        /// </summary>
        private class SaleBillPlugIn : AbstractBillPlugIn
        {
        }

        /// <summary>
        /// The given mappings are the only data the services can find; the view is a
        /// `DynamicFormView` so tests can cast back to it and count field updates.
        /// </summary>
        private static SaleBillPlugIn OpenBill(params CustomerMaterialResult[] mappings)
        {
            Context ctx = new Context();
            ctx.CustomerMaterials.AddRange(mappings);
            return new SaleBillPlugIn { Context = ctx, View = new DynamicFormView() };
        }

        /// <summary>
        /// Base-data fields read back as a record holding its id; null or a non-record value gives
        /// null.
        /// </summary>
        private static object IdOf(object value)
        {
            return (value as DynamicObject)?["id"];
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(3, true)]
        [InlineData(1, false)]
        public void J5_ControlTypesTwoAndThreeNeedOrgControl(int controlType, bool expected)
        {
            // `BD_Supplier` is set to a controlled type, yet the expected result holds only
            // `BD_MATERIAL`, so forms the helper doesn't ask about must stay out. With type 1 the
            // entry is there but false.
            Context ctx = new Context();
            ctx.BaseDataControlTypes["BD_MATERIAL"] = controlType;
            ctx.BaseDataControlTypes["BD_Supplier"] = 2;
            Assert.Equal(new Dictionary<string, bool> { ["BD_MATERIAL"] = expected }, CustMatMapping.GetSalBaseDataCtrolType(ctx));
        }

        [Fact]
        public void J6_FilterForOneCustomerAndMaterial()
        {
            // With both forms controlled, the organisation goes straight in as FUseOrgId=100 and
            // material 5 as FMATERIALID=5; customer 7 is matched through its master id, and
            // FCUSTOMERID=0 keeps every-customer mappings. The exact spacing is compared.
            Dictionary<string, bool> needOrgCtrl = new Dictionary<string, bool> { ["Sal_CustMatMappingView"] = true, ["BD_MATERIAL"] = true };
            Assert.Equal(" FEFFECTIVE='1' And  FUseOrgId=100 And FMATERIALID=5 AND (FCUSTOMERID=0 Or FCUSTOMERID=(SELECT FMasterId FROM t_bd_Customer WHERE FCustID=7))",
                CustMatMapping.GetMapIdFilter(100, 7, 5, needOrgCtrl));
        }

        [Fact]
        public void J6_FilterForCustomersWithoutMaterial()
        {
            // With only the material controlled, the organisation moves into a subquery on
            // materials; the customers become an IN list, here (7,8), and material 0 adds no
            // FMATERIALID=0 clause.
            Dictionary<string, bool> needOrgCtrl = new Dictionary<string, bool> { ["Sal_CustMatMappingView"] = false, ["BD_MATERIAL"] = true };
            Assert.Equal(" FEFFECTIVE='1' And  FMATERIALID IN ( SELECT FMATERIALID FROM t_bd_Material WHERE FUseOrgId = 100 ) AND  (FCUSTOMERID=0 Or FCUSTOMERID in (SELECT FMasterId FROM t_bd_Customer WHERE FCustID in (7,8))) ",
                CustMatMapping.GetMapIdFilter(100, new List<long> { 7, 8 }, 0, needOrgCtrl));
            // An empty dictionary counts as no control at all, leaving only the effective flag and
            // the customer clause.
            Assert.Equal(" FEFFECTIVE='1' And  (FCUSTOMERID=0 Or FCUSTOMERID=(SELECT FMasterId FROM t_bd_Customer WHERE FCustID=7))",
                CustMatMapping.GetMapIdFilter(100, 7, 0, new Dictionary<string, bool>()));
        }

        [Theory]
        [InlineData(3L, 5L, 9L, 5L, 9L, 1)]
        [InlineData(5L, 5L, 9L, 5L, 9L, 0)]
        [InlineData(3L, 5L, 0L, 5L, 4L, 1)]
        [InlineData(3L, 0L, 0L, null, 4L, 1)]
        public void J7_MappingSetsMaterialWhenItDiffersAndAuxpropWhenGiven(long rowMaterial, long mappedMaterial, long mappedAuxprop, object material, object auxprop, int updates)
        {
            // Row 3, mapped 5/9 sets both values with one update. Row 5 keeps its material, still
            // takes auxiliary property 9, and records no update. Mapped auxiliary property 0
            // leaves the preset 4. Mapped material 0 differs from 3, so it is written and clears
            // the field.
            SaleBillPlugIn plugIn = OpenBill(new CustomerMaterialResult { Fid = "M1", FMaterialId = mappedMaterial, FAuxpropId = mappedAuxprop });
            plugIn.View.Model.SetValue("FMaterialId", rowMaterial, 0);
            // The auxiliary property is preset to 4 so each case shows whether the mapping wrote
            // it.
            plugIn.View.Model.SetValue("FAuxpropId", 4L, 0);
            CustMatMapping.SetMaterialIdAndAuxpropIdByCustMatId(plugIn, new CustomerMaterialMappingArgs { CustMatId = "M1", MaterialIdKey = "FMaterialId", AuxpropIdKey = "FAuxpropId", Row = 0 });
            Assert.Equal(material, IdOf(plugIn.View.Model.GetValue("FMaterialId", 0)));
            Assert.Equal(auxprop, IdOf(plugIn.View.Model.GetValue("FAuxpropId", 0)));
            Assert.Equal(updates, ((DynamicFormView)plugIn.View).FieldUpdates.Count);
        }

        [Fact]
        public void J7_NoMappingNoChange()
        {
            SaleBillPlugIn plugIn = OpenBill();
            plugIn.View.Model.SetValue("FMaterialId", 3L, 0);
            // No mapping has id M1, so neither field may change and no update may be recorded.
            CustMatMapping.SetMaterialIdAndAuxpropIdByCustMatId(plugIn, new CustomerMaterialMappingArgs { CustMatId = "M1", MaterialIdKey = "FMaterialId", AuxpropIdKey = "FAuxpropId", Row = 0 });
            Assert.Equal(3L, IdOf(plugIn.View.Model.GetValue("FMaterialId", 0)));
            Assert.Empty(((DynamicFormView)plugIn.View).FieldUpdates);
        }

        /// <summary>
        /// Mappings of material 5 in sales organisation 100: A for every customer, B for customer
        /// 7 and, where asked, C for customer 7 marked default-carry.
        /// </summary>
        private static SaleBillPlugIn OpenBillWithMappings(bool withCustomer, bool withDefCarry)
        {
            // A, for every customer, comes first, so it is the fallback when nothing
            // customer-specific matches.
            List<CustomerMaterialResult> mappings = new List<CustomerMaterialResult>
            {
                new CustomerMaterialResult { Fid = "A", FMaterialId = 5, FSaleOrgId = 100 }
            };
            if (withCustomer)
            {
                mappings.Add(new CustomerMaterialResult { Fid = "B", FCustId = 7, FMaterialId = 5, FSaleOrgId = 100 });
            }
            if (withDefCarry)
            {
                mappings.Add(new CustomerMaterialResult { Fid = "C", FCustId = 7, FMaterialId = 5, FSaleOrgId = 100, FDefCarry = true });
            }
            SaleBillPlugIn plugIn = OpenBill(mappings.ToArray());
            // The code field starts as "old", so a null result proves it is overwritten when
            // material 6 has no mapping.
            plugIn.View.Model.SetValue("FCustMatId", "old", 0);
            return plugIn;
        }

        /// <summary>
        /// For one customer the order is default-carry C, then customer mapping B, then first found
        /// A. Material 6 matches nothing and clears the field.
        /// </summary>
        [Theory]
        [InlineData(true, true, 5L, "C")]
        [InlineData(true, false, 5L, "B")]
        [InlineData(false, false, 5L, "A")]
        [InlineData(true, true, 6L, null)]
        public void J8_OneCustomerPicksDefCarryThenCustomerThenFirst(bool withCustomer, bool withDefCarry, long materialId, string expected)
        {
            SaleBillPlugIn plugIn = OpenBillWithMappings(withCustomer, withDefCarry);
            CustMatMapping.SetRelativeCodeByMaterialId(plugIn, "FCustMatId", materialId, 7, 100, 0);
            Assert.Equal(expected, plugIn.View.Model.GetValue("FCustMatId", 0));
        }

        [Theory]
        [InlineData(true, true, 5L, "B")]
        [InlineData(false, false, 5L, "A")]
        [InlineData(true, true, 6L, null)]
        public void J8_CustomerListPicksCustomerThenFirst(bool withCustomer, bool withDefCarry, long materialId, string expected)
        {
            SaleBillPlugIn plugIn = OpenBillWithMappings(withCustomer, withDefCarry);
            // Customer 8 has no mapping. With a list, C's default-carry flag doesn't win: B is
            // picked when present, otherwise A.
            CustMatMapping.SetRelativeCodeByMaterialId(plugIn, "FCustMatId", materialId, new List<long> { 8, 7 }, 100, 0);
            Assert.Equal(expected, plugIn.View.Model.GetValue("FCustMatId", 0));
        }
    }
}
