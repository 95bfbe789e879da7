/*
 * Renders a chess diagram from a FEN position onto the image as a Paint.NET Render effect, drawing
 * squares and pieces as text glyphs in the primary color. OnCreatePropertyCollection and
 * OnCreateConfigUI define the six settings and their labels. OnSetRenderInfo copies the chosen
 * values into the Amount fields, and OnRender then calls Render once per region of interest.
 * Render copies the source pixels for its rectangle, then draws the whole diagram through a
 * Graphics clipped to that rectangle, so each region gets only its own slice. Parsing walks the
 * FEN string with one shared index, and any exception while parsing is caught and shown as an
 * error message.
 */
using System;
using System.Collections.Generic;
using PaintDotNet;
using PaintDotNet.Effects;
using System.Drawing;
using System.Drawing.Drawing2D;
using PaintDotNet.IndirectUI;
using PaintDotNet.PropertySystem;

namespace ChessFEN
{
    [PluginSupportInfo(typeof(PluginSupportInfo), DisplayName = "ChessFEN")]
    public class ChessFENPlugin : PropertyBasedEffect
    {
        public static string StaticName
        {
            get
            {
                return "ChessFEN";
            }
        }

        public static Image StaticIcon
        {
            get
            {
                // Loads the icon from an embedded resource whose name is scoped by the namespace
                // of ChessFENPlugin, so the image must be embedded under that name for the icon to
                // load.
                return new Bitmap(typeof(ChessFENPlugin), "ChessFEN.png");
            }
        }

        /// <summary>
        /// Keys for the settings, each matching one entry in OnCreatePropertyCollection; they serve
        /// only as identifiers, and the visible labels are set in OnCreateConfigUI.
        /// </summary>
        public enum PropertyNames
        {
            Amount1,
            Amount2,
            Amount3,
            Amount4,
            Amount5,
            Amount6,
        }

      //---USER  VARIABLES-----------------------------------------------

      //--Set the default values here.--------------------------------

        int Amount1 = 24; //Font size (and board size)
        /// <summary>
        /// These defaults mirror the property defaults, but OnSetRenderInfo overwrites every field
        /// before rendering, so Render sees the values chosen in the dialog.
        /// </summary>
        bool Amount2 = true; //Coordinate checkbox
        bool Amount3 = true; //Game info checkbox
        bool Amount4 = true; //Starting position checkbox
        string Amount5 = ""; //FEN string to examine
        bool Amount6 = false; //Board only checkbox
      //---------------------------------------------------------------


        public ChessFENPlugin()
            : base(StaticName, StaticIcon, SubmenuNames.Render, EffectFlags.Configurable)
        {
        }

        /// <summary>
        /// Declares the settings the host stores and hands back in the token: board size limited to
        /// 12 through 64, four checkboxes, and a FEN text of at most 255 characters.
        /// </summary>
        protected override PropertyCollection OnCreatePropertyCollection()
        {
            List<Property> props = new List<Property>();

            // The value is the piece font size; Render derives the square size from it, so 24
            // gives 33-pixel squares.
            props.Add(new Int32Property(PropertyNames.Amount1, 24, 12, 64));
            props.Add(new BooleanProperty(PropertyNames.Amount2, true));
            props.Add(new BooleanProperty(PropertyNames.Amount3, true));
            props.Add(new BooleanProperty(PropertyNames.Amount4, true));
            // Empty by default, so without user input Render falls back to the standard starting
            // position.
            props.Add(new StringProperty(PropertyNames.Amount5, "", 255));
            props.Add(new BooleanProperty(PropertyNames.Amount6, false));

            return new PropertyCollection(props);
        }

        /// <summary>
        /// Starts from the default controls and only relabels them; each checkbox gets an empty
        /// display name so its description text serves as the caption beside the box.
        /// </summary>
        protected override ControlInfo OnCreateConfigUI(PropertyCollection props)
        {
            ControlInfo configUI = CreateDefaultConfigUI(props);

            configUI.SetPropertyControlValue(PropertyNames.Amount1, ControlInfoPropertyNames.DisplayName, "Board Size");
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount2, ControlInfoPropertyNames.Description, "Show Coordinates");
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount3, ControlInfoPropertyNames.Description, "Show Game Info");
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.DisplayName, string.Empty);
            // These two captions read as one sentence because the initial-position box overrides
            // the text field: a pasted FEN is used only when this box is unticked and the text is
            // not empty.
            configUI.SetPropertyControlValue(PropertyNames.Amount4, ControlInfoPropertyNames.Description, "Use initial position....,");
            configUI.SetPropertyControlValue(PropertyNames.Amount5, ControlInfoPropertyNames.DisplayName, "....or paste in a FEN string");
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.DisplayName, string.Empty);
            configUI.SetPropertyControlValue(PropertyNames.Amount6, ControlInfoPropertyNames.Description, "Draw board only");

            return configUI;
        }

        /// <summary>
        /// Render reads only the fields, never the token, so every value must be stored here before
        /// OnRender runs.
        /// </summary>
        protected override void OnSetRenderInfo(PropertyBasedEffectConfigToken newToken, RenderArgs dstArgs, RenderArgs srcArgs)
        {
            Amount1 = newToken.GetProperty<Int32Property>(PropertyNames.Amount1).Value;
            Amount2 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount2).Value;
            Amount3 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount3).Value;
            Amount4 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount4).Value;
            Amount5 = newToken.GetProperty<StringProperty>(PropertyNames.Amount5).Value;
            Amount6 = newToken.GetProperty<BooleanProperty>(PropertyNames.Amount6).Value;

            base.OnSetRenderInfo(newToken, dstArgs, srcArgs);
        }

        /// <summary>
        /// The host may split the selection into many rectangles and pass a slice of them; each
        /// rectangle is rendered independently.
        /// </summary>
        protected override void OnRender(Rectangle[] rois, int startIndex, int length)
        {
            for (int i = startIndex; i < startIndex + length; ++i)
            {
                Render(DstArgs.Surface, SrcArgs.Surface, rois[i]);
            }
        }


        /// <summary>
        /// Redraws the entire diagram for one rectangle: pixels are first copied from source to
        /// destination, then board, coordinates, pieces and game info are drawn with clipping
        /// limited to rect. The FEN is read one character at a time, with character always holding
        /// the value at index, and each case advances index after consuming a character.
        /// </summary>
        private void Render(Surface dst, Surface src, Rectangle rect)
        {
            //---Custom Variables-----------------------------------------
            int font_size = Amount1;  //chess piece font size
            // Integer arithmetic: a font size of 24 gives 24*11/8 = 33, and 12 gives 132/8 = 16
            // after truncation.
            int square_size = (Amount1 * 11/8);  //square size
            //------------------------------------------------------------

            char character;  //Character of FEN string being parsed
            string rank_label = "";  //Rank label used for coordinates
            string [] file_labels = {"a","b","c","d","e","f","g","h"};  //File labels used for coordinates

            // Empty squares are drawn as these characters in the piece font, and each piece case
            // below also picks a different glyph letter depending on whether s holds light or
            // dark.
            string dark = "+"; //Character used to differentiate dark squares
            string light = ","; //Character used to differentiate light squares

            string s = ""; //string to hold the square shade
            string drawing; //string to draw

            // Besides the board, this holds the side-to-move, castling and en-passant fields that
            // the game info section reads; the two trailing counts are never read.
            const string initial_position = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1";  //Standard initial position in FEN notation
            string position_to_check;  //FEN position to check (can use standard or user fen)

            Graphics Graphics;

            // Wraps the whole destination surface; clipping to rect keeps drawing inside this
            // region, and the finally block disposes the wrapper.
            RenderArgs ra = new RenderArgs(dst);
            Graphics = ra.Graphics;
            Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            Graphics.SetClip(rect);
            // The primary color at render time colors pieces, labels and info text, while error
            // messages always use red.
            ColorBgra CurrentPixel = this.EnvironmentParameters.PrimaryColor;

            SolidBrush color = new SolidBrush(Color.FromArgb(CurrentPixel.A, CurrentPixel.R, CurrentPixel.G, CurrentPixel.B));  //Color for pieces, related text, and borders.
            SolidBrush errorcolor = new SolidBrush(Color.Red); //Color for FEN error messages

            Font font = new Font("Chess Merida", (float)font_size);  //Font for chess pieces
            // Integer division halves the size before conversion, so 25 gives 12.
            Font font_small = new Font("Times New Roman", (float)(font_size / 2));  //Font size, color, etc., for coordinates; also used for game info & error text

            // Copies the original pixels first so everything drawn afterwards lies on top of the
            // existing image inside this rectangle.
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    dst[x, y] = src[x, y];
                }
            }




            //---Render optional "Board only", if ticked-------------------

            if (Amount6) //If "Board only" LOOP to draw:
            {
                // Draws all 64 squares with a light square where rank plus file is even, so rank 0
                // file 0 at the top left is light; the piece drawing uses the same rule.
                for (int rank = 0; rank < 8; rank++)
                {
                    for (int file = 0; file < 8; file++)
                    {
                        if (((rank + file) % 2) == 0)
                        {
                            s = light;
                        }
                        else
                        {
                            s = dark;
                        }
                        // Each glyph's top-left corner sits at file*square_size, rank*square_size;
                        // with size 24, file 2 rank 1 lands at (66, 33).
                        Graphics.DrawString(s, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                    }
                }
            }

            //---Render coordinates, if requested---
            if (Amount2)
            {
                // Rank numbers run from 8 down to 1 starting at the top row, placed right of the
                // board; with size 24 the x position is 8*33 + 24/3 = 272 and row 0 sits at y = 8.
                for (int coord = 0; coord < 8; coord++)
                {
                    rank_label = Convert.ToString(8 - coord);
                    Graphics.DrawString(rank_label, font_small, color, (float)(8 * square_size + font_size / 3), (float)(coord * square_size + font_size / 3));
                }
                for (int coord = 0; coord < 8; coord++)
                {
                    // File letters a to h sit below the board at y = 8*square_size, shifted right
                    // by two thirds of the font size, which is 16 for size 24.
                    Graphics.DrawString(file_labels[coord], font_small, color, (float)(coord * square_size + font_size * 2/3), (float)(8 * square_size));
                }
            }

            //---Render FEN position  (initial or user-supplied)---

            if ((!Amount4)&&(Amount5 != "")) //If NOT use initial position, & not blank  LOOP to select user fen
            { position_to_check = Amount5; }
            else  //otherwise (use initial position requested OR no other FEN present)  LOOP to select standard position
            { position_to_check = initial_position; }

            // index is the only parse cursor: every read below advances it with ++index, so any
            // error message reports the position reached.
            int index;
            try
            {
                //Grabs a character to evaluate
                index = 0;  //set to char 0 to begin
                character = position_to_check[index];

                // With board only ticked, Render stops right after the first read, so no pieces or
                // game info are drawn, and the finally block still runs.
                if (Amount6)
                { return; } //if draw board only, stop here
                
                //Evaluate and act upon character obtained
                for (int rank = 0; rank < 8; rank++)  //scans rows
                {
                    // file advances only inside the cases, not in the loop header: a piece adds 1,
                    // a digit adds its count, and '/' adds nothing, so the separator is consumed
                    // and the same square is examined again.
                    for (int file = 0; file <= 7; )  //scans files within rows
                    {
                        // s is recomputed for the current square on each pass; the digit cases
                        // work out the shade per square themselves because they advance file
                        // several times.
                        if (((rank + file) % 2) == 0)  //determines square shade
                        {
                            s = light;
                        }
                        else
                        {
                            s = dark;
                        }

                        switch (character)
                        {
                            // Trace: after the eighth square of a rank the inner loop exits with
                            // character already on '/', the next rank starts at file 0, and this
                            // case consumes the slash before its first square is drawn.
                            case '/':
                                character = position_to_check[++index];
                                break;
                            // Each piece case draws a glyph letter chosen by square shade at the
                            // current square, reads the next character and moves one file right;
                            // the other piece cases follow the same pattern with their own
                            // letters.
                            case 'r':
                                if (s == light) { drawing = "t"; }
                                else { drawing = "T"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'n':
                                if (s == light) { drawing = "m"; }
                                else { drawing = "M"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'b':
                                if (s == light) { drawing = "v"; }
                                else { drawing = "V"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'q':
                                if (s == light) { drawing = "w"; }
                                else { drawing = "W"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'k':
                                if (s == light) { drawing = "l"; }
                                else { drawing = "L"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'p':
                                if (s == light) { drawing = "o"; }
                                else { drawing = "O"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            // A digit is a run of empty squares: 8 draws eight shade characters
                            // from the current file, alternating shade as file grows, then
                            // consumes the digit.
                            case '8':
                                for (int s_index = 0; s_index <= 7; s_index++)
                                {
                                    if (((rank + file) % 2) == 0) { drawing = light; }
                                    else { drawing = dark; }
                                    Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                    file++;
                                }
                                character = position_to_check[++index];
                                break;
                            case '7':
                                for (int s_index = 0; s_index <= 6; s_index++)
                                {
                                    if (((rank + file) % 2) == 0) { drawing = light; }
                                    else { drawing = dark; }
                                    Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                    file++;
                                }
                                character = position_to_check[++index];
                                break;
                            case '6':
                                for (int s_index = 0; s_index <= 5; s_index++)
                                {
                                    if (((rank + file) % 2) == 0) { drawing = light; }
                                    else { drawing = dark; }
                                    Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                    file++;
                                }
                                character = position_to_check[++index];
                                break;
                            case '5':
                                for (int s_index = 0; s_index <= 4; s_index++)
                                {
                                    if (((rank + file) % 2) == 0) { drawing = light; }
                                    else { drawing = dark; }
                                    Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                    file++;
                                }
                                character = position_to_check[++index];
                                break;
                            case '4':
                                for (int s_index = 0; s_index <= 3; s_index++)
                                {
                                    if (((rank + file) % 2) == 0) { drawing = light; }
                                    else { drawing = dark; }
                                    Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                    file++;
                                }
                                character = position_to_check[++index];
                                break;
                            case '3':
                                for (int s_index = 0; s_index <= 2; s_index++)
                                {
                                    if (((rank + file) % 2) == 0) { drawing = light; }
                                    else { drawing = dark; }
                                    Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                    file++;
                                }
                                character = position_to_check[++index];
                                break;
                            // '2' and '1' draw their squares inline rather than in a loop, with
                            // the same shade rule.
                            case '2':
                                if (((rank + file) % 2) == 0) { drawing = light; }
                                else { drawing = dark; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                file++;
                                if (((rank + file) % 2) == 0) { drawing = light; }
                                else { drawing = dark; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                file++;
                                character = position_to_check[++index];
                                break;
                            case '1':
                                if (((rank + file) % 2) == 0) { drawing = light; }
                                else { drawing = dark; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                file++;
                                character = position_to_check[++index];
                                break;
                            // Uppercase letters draw a lowercase glyph on light squares and an
                            // uppercase glyph on dark ones.
                            case 'R':
                                if (s == light) { drawing = "r"; }
                                else { drawing = "R"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'N':
                                if (s == light) { drawing = "n"; }
                                else { drawing = "N"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'B':
                                if (s == light) { drawing = "b"; }
                                else { drawing = "B"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'Q':
                                if (s == light) { drawing = "q"; }
                                else { drawing = "Q"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'K':
                                if (s == light) { drawing = "k"; }
                                else { drawing = "K"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            case 'P':
                                if (s == light) { drawing = "p"; }
                                else { drawing = "P"; }
                                Graphics.DrawString(drawing, font, color, (float)((file) * (square_size)), (float)((rank) * (square_size)));
                                character = position_to_check[++index];
                                file++;
                                break;
                            // Any other character, such as a space before the board is complete or
                            // an unlisted letter, stops rendering: the message with the current
                            // index is drawn in red one row below the square reached, so a bad
                            // character in rank 0 prints at y = square_size.
                            default:
                                drawing = "FEN Error! Unable to parse past character #" + Convert.ToString(index);
                                Graphics.DrawString(drawing, font_small, errorcolor, (float)((file) * (square_size)), (float)((++rank) * (square_size)));
                                return;
                        } // end of switch (string, char)
                    } // end of for (file < 8)
                } // end of for (rank < 8)


                //---Render Game Info, if requested---
                if (Amount3)
                {
                    int line_position;
                    int line_position2;
                    // For size 24 this is 33*17/2 = 280, just below the row of file letters at
                    // 264.
                    line_position = (square_size * 17/2);  //vertical position of 1st row of game info text relative to chess board

                    //Check that there is still an initial space; if so, parse. Doesn't yet verify formatting beyond that.
                    if (character != ' ')
                    {
                        // The character right after the last board square must be a space;
                        // anything else is reported with its index on the first info row.
                        drawing = "FEN Error! Unable to parse active color @ character #" + Convert.ToString(index);
                        Graphics.DrawString(drawing, font_small, errorcolor, (float)(0), (float)(line_position));
                        return;
                    }
                    character = position_to_check[++index];

                    // Only 'w' and 'b' are accepted as the side to move, which fills the first
                    // info row.
                    switch (character)   //Determine movers
                    {
                        case 'w':  //White to move
                            Graphics.DrawString("White to move.", font_small, color, (float)(0), (float)(line_position));
                            break;
                        case 'b':  //Black to move
                            Graphics.DrawString("Black to move.", font_small, color, (float)(0), (float)(line_position));
                            break;
                        default:   //Error; bad character found
                            drawing = "FEN Error! Unable to parse active color @ character #" + Convert.ToString(index);
                            Graphics.DrawString(drawing, font_small, errorcolor, (float)(0), (float)(line_position));
                            return;
                    }

                    // For size 24 the next rows sit at 297 and 313, about half a square apart.
                    line_position = (square_size * 9);  //vertical position of 2nd row of game info text relative to chess board
                    line_position2 = (square_size * 19/2); //vertical position of 3rd row of game info text relative to chess board

                    //Check that there is still an initial space for castling; if so, parse
                    character = position_to_check[++index];
                    // Each field must be preceded by exactly one space; this checks the character
                    // after the color letter.
                    if (character != ' ')
                    {
                        drawing = "FEN Error! Unable to parse castling rights @ character #" + Convert.ToString(index);
                        Graphics.DrawString(drawing, font_small, errorcolor, (float)(0), (float)(line_position));
                        return;
                    }
                    character = position_to_check[++index];
                    // A dash means no rights; it is consumed so character moves on to the space
                    // before the en-passant field.
                    if (character == '-')  //check if there's castling rights for either color (single dash)
                    {
                        drawing = "Castling rights: None";
                        Graphics.DrawString(drawing, font_small, color, (float)(0), (float)(line_position));
                        character = position_to_check[++index];
                    }
                    else
                    {
                        // Both labels are drawn first, then each right present is written beside
                        // them, white on the second row and black on the third, at x =
                        // 5*square_size/2 for kingside and 9*square_size/2 for queenside, which is
                        // 82 and 148 for size 24.
                        drawing = "White castles: ";
                        Graphics.DrawString(drawing, font_small, color, (float)(0), (float)(line_position));
                        drawing = "Black castles: ";
                        Graphics.DrawString(drawing, font_small, color, (float)(0), (float)(line_position2));
                        // The letters are matched only in the order K, Q, k, q; each match
                        // consumes one character, so an out-of-order or unknown letter stays in
                        // character and fails the space check that follows.
                        if (character == 'K')
                        {
                            drawing = "   Kingside";
                            Graphics.DrawString(drawing, font_small, color, (float)(5 * square_size/2), (float)(line_position));
                            character = position_to_check[++index];
                        } // end of "RIGHTS: K"
                        if (character == 'Q')
                        {
                            drawing = "  Queenside";
                            Graphics.DrawString(drawing, font_small, color, (float)(9 * square_size/2), (float)(line_position));
                            character = position_to_check[++index];
                        } //end of "RIGHTS: Q"
                        if (character == 'k')
                        {
                            drawing = "   Kingside";
                            Graphics.DrawString(drawing, font_small, color, (float)(5 * square_size/2), (float)(line_position2));
                            character = position_to_check[++index];
                        } //end of "RIGHTS: k"
                        if (character == 'q')
                        {
                            drawing = "  Queenside";
                            Graphics.DrawString(drawing, font_small, color, (float)(9 * square_size/2), (float)(line_position2));
                            character = position_to_check[++index];
                        } //end of "RIGHTS: q"
                    } // end of "castling rights either color"

                    // square_size*10 gives 330 for size 24, the fourth info row.
                    line_position = (square_size * 10);  //vertical position of 4th row of game info text relative to chess board

                    //Check that there is still an initial space for EP square; if so, parse
                    if (character != ' ')
                    {
                        drawing = "FEN Error! Unable to parse the en-passant square @ character #" + Convert.ToString(index);
                        Graphics.DrawString(drawing, font_small, errorcolor, (float)(0), (float)(line_position));
                        return;
                    }
                    character = position_to_check[++index];
                    // A dash means no en-passant square; otherwise the current character and the
                    // one after it are shown together, such as e3.
                    if (character == '-')  //check if there's no EP square (single dash)
                    {
                        Graphics.DrawString("EP square: None", font_small, color, (float)(0), (float)(line_position));
                    }
                    else
                    {
                        drawing = "EP square: " + Convert.ToString(character) + Convert.ToString(position_to_check[++index]);
                        Graphics.DrawString(drawing, font_small, color, (float)(0), (float)(line_position));
                    }

                } //end of "Game Info"
                    
                //End of rendering
            }
            catch
            {
                // Any exception while parsing lands here, including a read past the end of the
                // string when the FEN stops early; the generic message goes at the top-left
                // corner.
                drawing = "Error parsing FEN String!";
                Graphics.DrawString(drawing, font_small, errorcolor, (float)(0), (float)(0));
            }
            finally
            {
                // Runs on every path, including the early returns after error messages and after
                // the board-only drawing.
                ra.Dispose();
            }
        }
    }
}
