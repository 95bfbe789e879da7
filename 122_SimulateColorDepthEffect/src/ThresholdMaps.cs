/*
 * Holds the dither definitions as five parallel arrays (multiplier map, row offsets, divisor,
 * display name, type) that stay aligned by index. Load reads one entry for each XML file in the
 * dither folder under the user's Documents folder. CheckValids then substitutes three built-in
 * entries when nothing usable was found, and removes every Invalid entry through removeAt. The
 * getters index the arrays directly, so a caller's index must be below GetLength().
 */
using System.IO;
using System.Xml;
using System;

namespace SimulateColorDepthEffect
{
    public class ThresholdMaps
    {

        private int[][][] Maps = null;
        private int[][] offsets = null;
        private int[] divisor = null;
        private string[] display = null;
        private DitherType[] type = null;

        /// <summary>
        /// Expected file content: row elements, each with mult children and an optional offset
        /// child, plus divisor, display and type elements, where type is Ordered or Error
        /// Diffusion.
        /// </summary>
        public void Load()
        {
                if (Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Paint.NET User Files\dither"))
                {
                    DirectoryInfo di = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\Paint.NET User Files\dither");
                    FileInfo[] files = di.GetFiles("*.xml");

                    if (files.Length != 0)
                    {
                        // All five arrays are sized to the file count, so every file gets an
                        // entry, even one later marked Invalid.
                        Maps = new int[files.Length][][];
                        offsets = new int[files.Length][];
                        divisor = new int[files.Length];
                        display = new string[files.Length];
                        type = new DitherType[files.Length];

                    for (int i = 0; i<files.Length;i++) 
                        {
                            bool invalid = false;
                            XmlDocument doc = new XmlDocument();
                            // A null resolver stops the document from loading external DTDs or
                            // entities it references.
                            doc.XmlResolver = null;
                            // Malformed XML throws here, and non-numeric offset, mult or divisor
                            // text throws in Convert.ToInt32; either one leaves Load before
                            // CheckValids runs.
                            doc.Load(files[i].FullName);
                            XmlNodeList rowlist = doc.GetElementsByTagName("row");
                            Maps[i] = new int[rowlist.Count][];
                            offsets[i] = new int[rowlist.Count];

                            // Row j of the file becomes row j of the map; for error diffusion, row
                            // 0 weights the pixels to the right and later rows weight the rows
                            // below.
                            for (int j = 0; j < rowlist.Count; j++)
                            {
                                XmlNode rowNode = rowlist.Item(j);
                                int count = GetMultiplierCount(rowNode);
                                if (count > 0)
                                {
                                    Maps[i][j] = new int[count];
                                    int index = 0;
                                    for (int k = 0; k < rowNode.ChildNodes.Count; k++)
                                    {
                                        // Within a row, mult values keep document order and a
                                        // repeated offset keeps its last value; a row with no
                                        // offset keeps offset 0.
                                        if (rowNode.ChildNodes[k].Name == "offset")
                                            offsets[i][j] = Convert.ToInt32(rowNode.ChildNodes[k].InnerText);
                                        else if (rowNode.ChildNodes[k].Name == "mult")
                                        {
                                            Maps[i][j][index] = Convert.ToInt32(rowNode.ChildNodes[k].InnerText);
                                            index++;
                                        }
                                    }
                                }
                                else
                                {
                                    // A row with no mult child marks the whole file Invalid and
                                    // skips reading its divisor, display and type.
                                    type[i] = DitherType.Invalid;
                                    invalid = true;
                                    break;
                                }
                            }
                            if (invalid)
                                continue;

                            XmlNodeList xnldivisor = doc.GetElementsByTagName("divisor");
                            // If an element appears more than once, the last one wins; the display
                            // and type loops below behave the same way.
                            for (int j = 0; j < xnldivisor.Count; j++)
                            {
                                XmlNode divisorNode = xnldivisor.Item(j);
                                divisor[i] = Convert.ToInt32(divisorNode.InnerText);
                            }

                            XmlNodeList xnldisplay = doc.GetElementsByTagName("display");
                            for (int j = 0; j < xnldisplay.Count; j++)
                            {
                                XmlNode displayNode = xnldisplay.Item(j);
                                display[i] = displayNode.InnerText;
                            }

                            XmlNodeList xnltype = doc.GetElementsByTagName("type");
                            for (int j = 0; j < xnltype.Count; j++)
                            {
                                XmlNode typeNode = xnltype.Item(j);
                                string value = typeNode.InnerText;
                                if (value == "Ordered")
                                {
                                    type[i] = DitherType.OrderedDither;
                                    // Ordered dithering uses no offsets, so a single zero replaces
                                    // the ones read from the rows.
                                    offsets[i] = new int[1];
                                }
                                else if (value == "Error Diffusion")
                                    type[i] = DitherType.ErrorDiffusion;
                                else
                                    type[i] = DitherType.Invalid;
                            }
                        }
                    }
                    else
                    {
                        // With no files, one Invalid entry makes CheckValids fall back to the
                        // built-in set.
                        Maps = new int[1][][];
                        offsets = new int[1][];
                        divisor = new int[1];
                        display = new string[1];
                        type = new DitherType[1] { DitherType.Invalid };
                    }
                }
                else
                {
                    Maps = new int[1][][];
                    offsets = new int[1][];
                    divisor = new int[1];
                    display = new string[1];
                    type = new DitherType[1] { DitherType.Invalid };
                }

            CheckValids();
        }

        private int GetMultiplierCount(XmlNode node)
        {
            int count = 0;
            for (int i = 0; i < node.ChildNodes.Count; i++)
            {
                if (node.ChildNodes[i].Name == "mult")
                    count++;
            }
            return count;
        }

        /// <summary>
        /// The built-in set is used only when every entry is Invalid: no folder, no files, or only
        /// unusable files. A folder with one usable file therefore shows only that file. Every
        /// Invalid entry is then removed.
        /// </summary>
        private void CheckValids()
        {
            if (Array.TrueForAll(type, t => t == DitherType.Invalid))
            {
                // Built-in weights sum to their divisors: 7 + 3 + 5 + 1 = 16, and the Stucki rows
                // give 12 + 20 + 10 = 42. The Bayer map holds 1 to 64 with divisor 65, which
                // OrderedDithering turns into d = 64.
                Maps = new int[3][][];
                Maps[0] = new int[2][] { new int[1] { 7 }, new int[] { 3, 5, 1 } };
                Maps[1] = new int[3][] { new int[] { 8, 4 }, new int[] { 2, 4, 8, 4, 2 }, new int[] { 1, 2, 4, 2, 1 } };
                Maps[2] = new int[8][] { new int[] { 1, 49, 13, 61, 4, 52, 16, 64 }, new int[] { 33, 17, 45, 29, 36, 20, 48, 32 }, new int[] { 9, 57, 5, 53, 12, 60, 8, 56 }, new int[] { 41, 25, 37, 21, 44, 28, 40, 24 }, new int[] { 3, 51, 15, 63, 2, 50, 14, 62 }, new int[] { 35, 19, 47, 31, 34, 18, 46, 30 }, new int[] { 11, 59, 7, 55, 10, 58, 6, 54 }, new int[] { 43, 27, 39, 23, 42, 26, 38, 22 } };

                offsets = new int[3][];
                offsets[0] = new int[2] { 0, -1 };
                // The Stucki lower rows start two columns left of the current pixel and span five
                // columns.
                offsets[1] = new int[3] { 0, -2, -2 };
                offsets[2] = new int[1] { 0 };

                divisor = new int[3] { 16, 42, 65 };

                display = new string[3] { "Floyd-Steinberg", "Stucki", "Bayer Ordered 8x8" };
                type = new DitherType[3] { DitherType.ErrorDiffusion, DitherType.ErrorDiffusion, DitherType.OrderedDither };
            }

            // Each removal restarts the scan because indices shift, and the loop ends once a pass
            // reaches the last index without finding Invalid; at least one valid entry exists
            // here, so the arrays never empty.
            bool done = false;
            while (!done)
            {
                for (int i = 0; i < type.Length; i++)
                {
                    if (type[i] == DitherType.Invalid)
                    {
                        removeAt(i);
                        break;
                    }
                    if (i == type.Length - 1)
                        done = true;
                }
            }
        }

        /// <summary>
        /// Builds one-shorter copies of all five arrays, shifting the entries after index down by
        /// one so they stay aligned.
        /// </summary>
        private void removeAt(int index)
        {
            int[][][] temp1 = new int[type.Length - 1][][];
            int[][] temp2 = new int[type.Length - 1][];
            int[] temp3 = new int[type.Length - 1];
            string[] temp4 = new string[type.Length - 1];
            DitherType[] temp5 = new DitherType[type.Length - 1];

            for (int i = 0; i < index; i++)
            {
                temp1[i] = Maps[i];
                temp2[i] = offsets[i];
                temp3[i] = divisor[i];
                temp4[i] = display[i];
                temp5[i] = type[i];
            }
            for (int i = index; i < temp5.Length; i++)
            {
                temp1[i] = Maps[i + 1];
                temp2[i] = offsets[i + 1];
                temp3[i] = divisor[i + 1];
                temp4[i] = display[i + 1];
                temp5[i] = type[i + 1];
            }

            Maps = temp1;
            offsets = temp2;
            divisor = temp3;
            display = temp4;
            type = temp5;
        }

        /// <summary>
        /// Each getter returns the stored array itself, so a caller that changes it changes the
        /// entry.
        /// </summary>
        public int[][] GetMap(int index)
        {
            return Maps[index];
        }
        public int[] GetOffset(int index)
        {
            return offsets[index];
        }
        public int GetDivisor(int index)
        {
            return divisor[index];
        }
        public string GetDisplay(int index)
        {
            return display[index];
        }
        public DitherType GetDitherType(int index)
        {
            return type[index];
        }
        /// <summary>
        /// Maps.Length equals the length of the other four arrays, because every write resizes all
        /// five together.
        /// </summary>
        public int GetLength()
        {
            return Maps.Length;
        }
   }
}
