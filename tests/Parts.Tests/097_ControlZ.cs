using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using PaintDotNet;
using Xunit;

namespace Parts.Tests
{
    public class ControlZTests
    {
        private const string Part = "097_ControlZ";

        // Only the ocean layer: the texture is one flat colour.
        private static readonly string[] OceanOnly =
            { "token_hideShallow=true", "token_hideLand=true", "token_hideLowCloud=true", "token_hideHighCloud=true" };

        [Fact]
        public void DialogsTokenPaintsTheOceanColourFromItsWheel()
        {
            // The flat map of a bare ocean is the ocean colour, set on the dialog's wheel from the
            // token and read back from it on OK.
            List<string> settings = new List<string>(OceanOnly) { "token_render3D=false", "token_OceanColor=#3C7D1E" };
            using (Surface src = Host.Filled(40, 30, ColorBgra.White))
            using (Surface dst = Host.Render(Part, null, src, new StartOptions { Dialog = true, Accept = true }, settings.ToArray()))
            {
                Assert.Equal(ColorBgra.FromBgra(0x1E, 0x7D, 0x3C, 255), dst[0, 0]);
                Assert.Equal(ColorBgra.FromBgra(0x1E, 0x7D, 0x3C, 255), dst[39, 29]);
            }
        }

        [Fact]
        public void PlanetInAnOffsetSelectionIsThePlanetAtTheOriginMoved()
        {
            // The sphere's rim and its lighting are measured from the selection, so a 40x40
            // selection at (50,20) holds the same lit disc, transparent in its corners.
            ColorBgra ocean = ColorBgra.FromBgra(255, 28, 39, 255);
            using (Surface src = Host.Filled(100, 70, ocean))
            using (Surface atOrigin = Host.Render(Part, null, src, new StartOptions { Selection = new Rectangle(0, 0, 40, 40) }, OceanOnly))
            using (Surface moved = Host.Render(Part, null, src, new StartOptions { Selection = new Rectangle(50, 20, 40, 40) }, OceanOnly))
            {
                Assert.Equal(0, moved[51, 21].A);
                Assert.Equal(255, moved[70, 40].A);
                for (int y = 0; y < 40; y++)
                {
                    for (int x = 0; x < 40; x++)
                    {
                        ColorBgra a = atOrigin[x, y], b = moved[x + 50, y + 20];
                        Assert.True(Math.Abs(a.R - b.R) + Math.Abs(a.G - b.G) + Math.Abs(a.B - b.B) + Math.Abs(a.A - b.A) <= 4,
                            "at " + x + "," + y + ": " + a + " and " + b);
                    }
                }
            }
        }

        private class Recorder
        {
            public readonly List<Color> Seen = new List<Color>();
            public void OnValueChanged(object sender, Color e) { Seen.Add(e); }
        }

        [Fact]
        public void WheelTellsItsColourWhenSetAndWhenAPickIsReleased()
        {
            Type wheelType = Start.LoadPart(Part).GetType("ControlZ.ColorWheelTR");
            List<Color> seen = Start.RunOnStaThread(() =>
            {
                using (Control wheel = (Control)Activator.CreateInstance(wheelType))
                {
                    Recorder recorder = new Recorder();
                    EventInfo changed = wheelType.GetEvent("ValueChanged");
                    changed.AddEventHandler(wheel, Delegate.CreateDelegate(changed.EventHandlerType, recorder, "OnValueChanged"));
                    Action<string, int, int> mouse = (name, x, y) => typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(wheel, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
                    wheelType.GetProperty("colorval").SetValue(wheel, Color.FromArgb(128, 0, 0, 255), null);
                    // The rim to the right of the centre is red at full saturation; the foot of
                    // the brightness bar is black. The alpha stays.
                    mouse("OnMouseDown", 98, 50);
                    mouse("OnMouseUp", 98, 50);
                    mouse("OnMouseDown", 110, 99);
                    mouse("OnMouseMove", 110, 99);
                    mouse("OnMouseUp", 110, 99);
                    return recorder.Seen;
                }
            });
            Assert.Equal(new[] { Color.FromArgb(128, 0, 0, 255), Color.FromArgb(128, 255, 0, 0), Color.FromArgb(128, 0, 0, 0) }, seen);
        }
    }
}
