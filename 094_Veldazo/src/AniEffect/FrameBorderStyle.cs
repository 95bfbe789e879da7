/*
 * Selects how grid lines separate the frame cells of a sprite sheet.
 */
using System;
namespace Veldazo.AniEffect
{
  public enum FrameBorderStyle : int
  {
    None = 0,
    Single = 1,
    Double = 2
  }
}
