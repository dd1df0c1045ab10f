using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Xunit;

namespace Jalranix.Tests.p008
{
    public class BrxDataTemplateTests
    {
        // Each element data registers its template; createInstance then makes a new data of its
        // own class through the standard manager, with its fields (no loop between the two).
        [Fact]
        public void RegisteredElementDataCreatesNewDataWithItsFields()
        {
            foreach (Modules module in new[] { Modules.kBrxBase, Modules.kBrxBase_Project, Modules.kBaseUi, Modules.kBuildingBookInternational })
                BrxResourceManagerProvider.setResourceAssembly(module, typeof(BrxWallData).Assembly);
            // The manager the international standard installs.
            BrxBuildingBookInternationalizationManager internationalization = BrxBuildingBookInternationalizationManager.instance();
            BrxIStandardManager previous = internationalization.StandardManager;
            internationalization.StandardManager = BrxBuildingBookManager.instance();
            try
            {
                BrxQuantityElementBaseData[] templates = { new BrxWallData(), new BrxCeilingData(), new BrxStairSubcomponentData() };
                foreach (BrxQuantityElementBaseData template in templates)
                    template.registerData(new BrxRegisterContextData { Type = BrxRegisterContextData.EType.kRegisterData });

                BrxQuantityData[] created = { BrxWallData.createInstance(), BrxCeilingData.createInstance(), BrxStairSubcomponentData.createInstance() };
                for (int i = 0; i < templates.Length; i++)
                {
                    Assert.IsType(templates[i].GetType(), created[i]);
                    Assert.NotEmpty(created[i].FieldArray);
                }
            }
            finally
            {
                internationalization.StandardManager = previous;
            }
        }

        // A curtain wall registers its name and its components (the panels and mullions) each
        // under a field id of its own, so the components' definition is not refused.
        [Fact]
        public void CurtainWallRegistersItsComponentsBesideItsName()
        {
            foreach (Modules module in new[] { Modules.kBrxBase, Modules.kBrxBase_Project, Modules.kBaseUi, Modules.kBuildingBookInternational })
                BrxResourceManagerProvider.setResourceAssembly(module, typeof(BrxCurtainWallData).Assembly);
            new BrxCurtainWallData().registerData(new BrxRegisterContextData { Type = BrxRegisterContextData.EType.kRegisterData });
            Assert.IsType<BrxFieldDefinitionDataString>(BrxFieldsManager.instance().getFieldDefinition(Fields.kBbiCurtainWallName));
            Assert.IsType<BrxFieldDefinitionQuantityDataArray>(BrxFieldsManager.instance().getFieldDefinition(Fields.kBbiCurtainWallComponents));
        }
    }
}
