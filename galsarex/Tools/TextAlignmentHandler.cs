/*
 * Both entry points choose an adjuster by the control's HorizontalTextAlignment. Each adjuster
 * briefly assigns padded text and then settles on the unpadded value, so the control lays out its
 * text again.
 */
using Xamarin.Forms;

namespace galsarex.Tools
{
    // This handler is made to handle with certain languages,
    // Where the text is overflowing on the last line when using xaml alignment.
    // This class adding a space before or/and or after the text to adjust it to wanted alignment.
    public static class TextAlignmentHandler
    {
        public static void AdjustLabelAlignment(Label label) {
            // A null label, or a label with null or empty text, is left alone; for any other label
            // exactly one of Start, Center or End matches.
            if (label == null || label.Text == null || label.Text == "") { return; }
            if (label.HorizontalTextAlignment == TextAlignment.Start) { AdjustStartAlignedLabel(label); }
            if (label.HorizontalTextAlignment == TextAlignment.Center) { AdjustCenterAlignedLabel(label); }
            if (label.HorizontalTextAlignment == TextAlignment.End) { AdjustEndAlignedLabel(label); }
        }

        static void AdjustStartAlignedLabel(Label label) {
            // The original text is saved first because the final assignment puts it back
            // unchanged.
            string text = label.Text;
            label.Text = label.Text + " ";
            label.Text = text;
        }

        static void AdjustCenterAlignedLabel(Label label) {
            string text = label.Text;
            label.Text = " " + label.Text + " ";
            label.Text = text;
        }

        static void AdjustEndAlignedLabel(Label label) {
            string text = label.Text;
            label.Text = " " + label.Text;
            label.Text = text;
        }

        public static void AdjustEntryAlignment(Entry entry) {
            // The entry must not be null; its Text and Placeholder may be.
            if (entry.HorizontalTextAlignment == TextAlignment.Start) { AdjustStartAlignedEntry(entry); }
            if (entry.HorizontalTextAlignment == TextAlignment.Center) { AdjustCenterAlignedEntry(entry); }
            if (entry.HorizontalTextAlignment == TextAlignment.End) { AdjustEndAlignedEntry(entry); }
        }

        static void AdjustStartAlignedEntry(Entry entry) {
            entry.Placeholder = entry.Placeholder + " ";
            // Trimming the added space restores the old value, except that a null placeholder or
            // text becomes "", because null + " " is " ".
            entry.Placeholder = entry.Placeholder.Substring(0, entry.Placeholder.Length - 1);

            entry.Text = entry.Text + " ";
            entry.Text = entry.Text.Substring(0, entry.Text.Length - 1);
        }

        static void AdjustCenterAlignedEntry(Entry entry) {
            entry.Placeholder = " " + entry.Placeholder + " ";
            // Substring(1, Length - 2) drops exactly the two added spaces, so "Hi" goes to " Hi "
            // and back to "Hi".
            entry.Placeholder = entry.Placeholder.Substring(1, entry.Placeholder.Length - 2);

            entry.Text = " " + entry.Text + " ";
            entry.Text = entry.Text.Substring(1, entry.Text.Length - 2);
        }

        static void AdjustEndAlignedEntry(Entry entry) {
            entry.Placeholder = " " + entry.Placeholder;
            // Substring(1, Length - 1) removes just the leading space added above.
            entry.Placeholder = entry.Placeholder.Substring(1, entry.Placeholder.Length - 1);

            entry.Text = " " + entry.Text;
            entry.Text = entry.Text.Substring(1, entry.Text.Length - 1);
        }

    }

}
