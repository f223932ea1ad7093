/*
 * Builds once, in the static constructor, a shared palette of translucent brushes. Each of the 22
 * named colours is turned into five brushes with alpha 75, one for each of five orders of its red,
 * green and blue channels, giving 110 brushes. GroupEditor copies this list and hands out its
 * entries in order as group colours.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace VideoVBOXSetup
{
    public static class DefaultColours
    {
        /// <summary>
        /// Ordered in five blocks of 22: first the colours as named, then with channels in GRB,
        /// GBR, BRG and BGR order. Index 0 is translucent pink. Colours with equal channels produce
        /// repeats; for example, Thistle (216,191,216) gives the same brush in its RGB and BGR
        /// blocks.
        /// </summary>
        public static readonly List<SolidColorBrush> Brushes;
        static DefaultColours()
        {
            // Opaque source colours, used only to read channel values from.
            List<SolidColorBrush> Colours = new List<SolidColorBrush>();
            Colours.Add(new SolidColorBrush(Colors.Pink));
            Colours.Add(new SolidColorBrush(Colors.PaleTurquoise));
            Colours.Add(new SolidColorBrush(Colors.MediumPurple));
            Colours.Add(new SolidColorBrush(Colors.GreenYellow));
            Colours.Add(new SolidColorBrush(Colors.PeachPuff));
            Colours.Add(new SolidColorBrush(Colors.DeepSkyBlue));
            Colours.Add(new SolidColorBrush(Colors.DarkSeaGreen));
            Colours.Add(new SolidColorBrush(Colors.Gold));
            Colours.Add(new SolidColorBrush(Colors.Crimson));
            Colours.Add(new SolidColorBrush(Colors.Khaki));
            Colours.Add(new SolidColorBrush(Colors.MistyRose));
            Colours.Add(new SolidColorBrush(Colors.DodgerBlue));
            Colours.Add(new SolidColorBrush(Colors.Plum));
            Colours.Add(new SolidColorBrush(Colors.BurlyWood));
            Colours.Add(new SolidColorBrush(Colors.Olive));
            Colours.Add(new SolidColorBrush(Colors.IndianRed));
            Colours.Add(new SolidColorBrush(Colors.Wheat));
            Colours.Add(new SolidColorBrush(Colors.MediumSlateBlue));
            Colours.Add(new SolidColorBrush(Colors.Goldenrod));
            Colours.Add(new SolidColorBrush(Colors.Teal));
            Colours.Add(new SolidColorBrush(Colors.DarkOrange));
            Colours.Add(new SolidColorBrush(Colors.Thistle));
            
            Brushes = new List<SolidColorBrush>();
            //Make them translucent
            //go through all the colours,
            //mixing up the RGB values in different orders
            //to make sure that there are a lot of different colours to choose from
            foreach (SolidColorBrush sb in Colours)
            {
                // Alpha 75 out of 255 is about 29% opacity. The arguments go in as alpha, red,
                // green, blue, so each later loop moves the source channels into different slots.
                Brushes.Add(new SolidColorBrush(Color.FromArgb(75, sb.Color.R, sb.Color.G, sb.Color.B)));
            }
            foreach (SolidColorBrush sb in Colours)
            {
                // Gold (255,215,0) becomes (215,255,0) here, then (215,0,255), (0,255,215) and
                // (0,215,255) in the next three loops.
                Brushes.Add(new SolidColorBrush(Color.FromArgb(75, sb.Color.G, sb.Color.R, sb.Color.B)));
            }
            foreach (SolidColorBrush sb in Colours)
            {
                Brushes.Add(new SolidColorBrush(Color.FromArgb(75, sb.Color.G, sb.Color.B, sb.Color.R)));
            }
            foreach (SolidColorBrush sb in Colours)
            {
                Brushes.Add(new SolidColorBrush(Color.FromArgb(75, sb.Color.B, sb.Color.R, sb.Color.G)));
            }
            foreach (SolidColorBrush sb in Colours)
            {
                Brushes.Add(new SolidColorBrush(Color.FromArgb(75, sb.Color.B, sb.Color.G, sb.Color.R)));
            }
        }

    }
}
