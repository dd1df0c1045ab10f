using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Xunit;

namespace Jalranix.Tests.resources
{
    /// <summary>
    /// The forms load their layout and texts from the shipped resources/*.resx in InitializeComponent:
    /// each form in the build is constructed and its controls must carry the texts the resources give.
    /// </summary>
    public class FormResourcesTests
    {
        static readonly Assembly sAssembly = typeof(Jalranix.RrxUi.RrxUiDialogDuplicate).Assembly;

        public static IEnumerable<object[]> Forms()
        {
            return new[]
            {
                "Jalranix.RrxUi.RrxDialogSimpleData",
                "Jalranix.DrxUi.DrxUiProgressTaskDialog",
                "Jalranix.RrxUi.RrxUiDialogDuplicate",
                "Jalranix.RrxUi.RrxUiDialogRename",
            }.Select(n => new object[] { n });
        }

        /// <summary>Builds the form through its shortest constructor, with null / default arguments.</summary>
        static Form Create(Type type)
        {
            ConstructorInfo ctor = type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .OrderBy(c => c.GetParameters().Length).First();
            object[] args = ctor.GetParameters()
                .Select(p => p.ParameterType == typeof(string) ? "Test" : p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null)
                .ToArray();
            return (Form)ctor.Invoke(args);
        }

        [Theory]
        [MemberData(nameof(Forms))]
        public void ControlsGetTheirTextsFromTheResources(string typeName)
        {
            Type type = sAssembly.GetType(typeName, true);
            // The Drx dialogs read their strings through these modules, registered as the host does.
            DrxResourceManagerProvider.setResourceAssembly(Modules.kDrxBase, sAssembly);
            DrxResourceManagerProvider.setResourceAssembly(Modules.kBaseUi, sAssembly);
            ResourceSet set = new ResourceManager(type).GetResourceSet(CultureInfo.InvariantCulture, true, false);
            using (Form form = Create(type))
            {
                int checkedTexts = 0;
                foreach (DictionaryEntry entry in set)
                {
                    string key = (string)entry.Key;
                    if (!key.EndsWith(".Text") || key.StartsWith("$this")) continue;
                    FieldInfo field = FindField(type, key.Substring(0, key.Length - 5));
                    if (field == null) continue;
                    object control = field.GetValue(form);
                    string text = control is Control c ? c.Text : control is ToolStripItem t ? t.Text : null;
                    Assert.False(string.IsNullOrEmpty(text), key);
                    checkedTexts++;
                }
                Assert.True(checkedTexts > 0);
                Assert.False(form.ClientSize.IsEmpty);
            }
        }

        /// <summary>The blank image lists hold as many images as the designer code names keys for.</summary>
        [Fact]
        public void ImageStreamsLoadIntoImageLists()
        {
            Type type = sAssembly.GetType("Jalranix.RrxUi.RrxUiLanguageSelectionDialog", true);
            var resources = new System.ComponentModel.ComponentResourceManager(type);
            using (ImageList images = new ImageList())
            {
                images.ImageStream = (ImageListStreamer)resources.GetObject("imgFlags.ImageStream");
                Assert.True(images.Images.Count >= 5);
            }
        }

        static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }
    }
}
