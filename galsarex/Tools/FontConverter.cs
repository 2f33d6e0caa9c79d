/*
 * Scales font sizes for tablets from the screen size in Phone.Instance; on any other idiom sizes
 * pass through unchanged. The ConvertFontSize overloads write the result back into the control, so
 * each call multiplies the current size again.
 */
using System;
using Xamarin.Forms;

namespace galsarex.Tools
{
    public static class FontConverter
    {
        public static void ConvertFontSizes(Label[] labels)
        {
            foreach (Label label in labels)
            {
                ConvertFontSize(label);
            }
        }

        public static void ConvertFontSize(Button button) {
            button.FontSize = GetAdjustedFontSize(button.FontSize);
        }

        public static void ConvertFontSize(Label label) { 
            label.FontSize = GetAdjustedFontSize(label.FontSize);
        }

        public static void ConvertFontSize(Entry entry)
        {
        }

        public static double GetAdjustedFontSize(double fontSize)
        {
            if (Device.Idiom != TargetIdiom.Tablet)
            {
                return fontSize;
            }

            // A height within 5 of zero is treated as not yet measured, and the size is left
            // unchanged.
            if (FloatEquals(Phone.Instance.Height, 0))
            {
                Console.WriteLine("FontSizeConverter - Font size conversion cannot be done as width is 0");
                return fontSize;
            }

            // iPad Pro (10.5-inch), screen size  834 x 1112:
            if (FloatEquals(Phone.Instance.Width, 834) && FloatEquals(Phone.Instance.Height, 1112))
            {
                Console.WriteLine("1112 x 834  - iPad Pro (10.5-inch)");
                return Math.Round(fontSize * 1.3f);
            }
            
            // iPad Pro (9.7-inch), screen size 1024 x 768:
            if (Phone.Instance.Height < 600) { return Math.Round(fontSize * 0.9f); }

            // Nesut 7
            // Nesus 10, screen size 1280 x 800:
            if (Phone.Instance.Height < 700) { return fontSize; }

            // iPad Pro (12.9-inch)
            // Samsung Galaxy Tab S4, screen size 1536 x 820:
            if (Phone.Instance.Height < 800) { return Math.Round(fontSize * 1.1f); }

            // Extra 
            if (Phone.Instance.Height < 900) { return Math.Round(fontSize * 1.1f); }

            // Extra 
            if (Phone.Instance.Height < 1100) { return Math.Round(fontSize * 1.2f); }

            return fontSize; 
        }

    
        /// <summary>
        /// Compares within a tolerance: values differing by less than 5 count as equal, so any
        /// width strictly between 829 and 839 matches 834.
        /// </summary>
        static bool FloatEquals(float f1, float f2)
        {
            return Math.Abs(f1 - f2) < 5;
        }


    }
}
