/*
 * Exercises the controls of an option library loaded as an assembly: radio buttons, a colour
 * wheel, translated texts from a .dlc file and vector edit boxes. WithControl creates each control
 * by reflection on an STA thread with a context from OptionContext.GetContext, then hands it to a
 * callback as dynamic. The control is disposed before WithControl returns, so each callback copies
 * out whatever the test asserts on.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class OptionControlsTests
    {
        /// <summary>
        /// Closes generic control types and supplies each control's first constructor argument.
        /// </summary>
        private enum Choice { First, Second, Third }

        /// <summary>
        /// Loaded once for the class and shared by every test.
        /// </summary>
        private static readonly Assembly Part = Start.LoadPart("088_OptionControls");

        /// <summary>Creates one of the part's controls with an option context, on an STA thread.</summary>
        private static T WithControl<T>(string typeName, Func<dynamic, T> use, params object[] args)
        {
            // Windows Forms controls are created and used on an STA thread, and the callback's
            // result is carried back to the caller.
            return Start.RunOnStaThread(() =>
            {
                object context = Part.GetType("OptionControls.OptionContext")
                    .GetMethod("GetContext", new[] { typeof(string), typeof(Assembly) }).Invoke(null, new object[] { "Tests", Part });
                Type type = Part.GetType(typeName);
                // Open generic types such as OptionEnumRadioButtons`1 are closed over Choice
                // before construction.
                if (type.IsGenericTypeDefinition) type = type.MakeGenericType(typeof(Choice));
                // Choice.First goes first, followed by the context and any extra arguments. The
                // stored values are keyed by its name, for example "First" and "First.Color".
                dynamic control = Activator.CreateInstance(type, new object[] { Choice.First, context }.Concat(args).ToArray());
                using ((Control)control) return use(control);
            });
        }

        [Fact]
        public void RadioButtonsStartAtTheirDefault()
        {
            object stored = WithControl("OptionControls.OptionEnumRadioButtons`1", radio =>
            {
                dynamic values = Activator.CreateInstance(Part.GetType("OptionControls.OptionDictionary"));
                radio.OptionToValues(values);
                Assert.Equal(Choice.Third, (Choice)radio.Value);
                // Returns the stored value rather than a reference into the control, which is
                // disposed right after.
                return values["First"];
            }, Choice.Third);
            Assert.Equal(Choice.Third, stored);
        }

        [Fact]
        public void ColorWheelWithoutAnyTellsPrimaryAndSecondaryApart()
        {
            Type select = Part.GetType("OptionControls.ColorSelect");
            string[] result = WithControl("OptionControls.OptionInt32ColorWheel", wheel =>
            {
                // ColorSelect is a flags enum, so "Primary, Secondary" parses to both flags. Any
                // is left out, and combo item 1 shows the Secondary key.
                wheel.ColorSelectSet = (dynamic)Enum.Parse(select, "Primary, Secondary");
                wheel.ColorSelect = (dynamic)Enum.Parse(select, "Primary");
                ComboBox combo = Start.AllControls((Control)wheel).OfType<ComboBox>().First();
                return new[] { (string)wheel.ColorSelect.ToString(), combo.Items[1].ToString() };
            });
            Assert.Equal("Primary", result[0]);
            // Without a translation file the item shows its key.
            Assert.Equal("ColorWheel.Select.Secondary", result[1]);
        }

        [Fact]
        public void ColorWheelRestoresAColorSavedWithAnyWhilePrimaryIsSelected()
        {
            Type select = Part.GetType("OptionControls.ColorSelect");
            int color = WithControl("OptionControls.OptionInt32ColorWheel", wheel =>
            {
                wheel.ColorSelectSet = (dynamic)Enum.Parse(select, "Any, Primary");
                // Primary is set to a different colour first, so reading back the saved colour
                // shows that it was taken from the values.
                wheel.Primary = unchecked((int)0xff0000ff);
                wheel.ColorSelect = (dynamic)Enum.Parse(select, "Primary");
                dynamic values = Activator.CreateInstance(Part.GetType("OptionControls.OptionDictionary"));
                values["First.Color"] = unchecked((int)0xff123456);
                // The values hold Any as the selection, although the wheel has Primary selected
                // when ValuesToOption runs.
                values["First.ColorSelect"] = Enum.Parse(select, "Any");
                wheel.ValuesToOption(values);
                return (int)wheel.Argb;
            });
            Assert.Equal(unchecked((int)0xff123456), color);
        }

        [Fact]
        public void ContextWithADlcNameReadsItsTextsFromThatFile()
        {
            // The file is written next to the part's assembly under the name passed to GetContext,
            // and deleted in finally even if the assert fails.
            string dlc = Path.Combine(Path.GetDirectoryName(Part.Location), "OptionTexts.dlc");
            File.WriteAllText(dlc, "[Greeting]\nen=Hello\n");
            try
            {
                dynamic context = Part.GetType("OptionControls.OptionContext").GetMethod("GetContext", new[] { typeof(string), typeof(Assembly), typeof(string) })
                    .Invoke(null, new object[] { "DlcTests", Part, "OptionTexts" });
                Assert.Equal("Hello", (string)context.GetTranslatedText("Greeting"));
            }
            finally { File.Delete(dlc); }
        }

        [Fact]
        public void VectorBoxesWithARangeBelowZeroGiveTheRatioOfAPositiveY()
        {
            // Both boxes get x 6 and y 3, so the ratio is 6 / 3 = 2. The double box also takes
            // -9.0 and 9.0 after each value.
            Assert.Equal(2.0, WithControl("OptionControls.OptionInt32VectorEditBox", box => (double)box.Ratio, 6, 3));
            Assert.Equal(2.0, WithControl("OptionControls.OptionDoubleVectorEditBox", box => (double)box.Ratio, 6.0, -9.0, 9.0, 3.0, -9.0, 9.0));
        }
    }
}
