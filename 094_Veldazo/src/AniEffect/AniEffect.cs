using PaintDotNet;
using PaintDotNet.Effects;
using System.Windows.Forms;
using Veldazo.GIF;

namespace Veldazo.AniEffect
{
}
