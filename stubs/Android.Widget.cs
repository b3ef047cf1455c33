// Stand-in for Android.Widget, Android.Text, Android.Graphics and Android.Graphics.Drawables of Xamarin.Android:
// text views, colours, bitmaps and drawables that hold what the app puts in them.
using System;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Android.Content;

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public string Hint { get; set; }

        public Android.Text.InputTypes InputType { get; set; } = Android.Text.InputTypes.ClassText;

        public bool TextIsSelectable { get; private set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();

        public void SetTextIsSelectable(bool selectable) => TextIsSelectable = selectable;

        public enum BufferType
        {
            Normal = 0,
            Spannable = 1,
        }
    }

    public class EditText : TextView
    {
        /// <summary>An edit text comes with its underline background.</summary>
        public EditText(Context context) : base(context)
        {
            Background = new Android.Graphics.Drawables.Drawable(0);
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class ImageButton : Android.Views.View
    {
        public ImageButton(Context context) : base(context)
        {
        }

        public Android.Graphics.Drawables.Drawable Drawable { get; private set; }

        public void SetImageDrawable(Android.Graphics.Drawables.Drawable drawable) => Drawable = drawable;
    }

    public class FrameLayout : Android.Views.ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        ClassNumber = 0x2,
        NumberVariationPassword = 0x10,
    }

    public enum FromHtmlOptions
    {
        ModeLegacy = 0,
        ModeCompact = 63,
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    /// <summary>HTML as shown text: tags out, entities decoded, block tags as line breaks.</summary>
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// Gives plain text with no spans, so bold, links and other styling that Android's FromHtml
        /// keeps are lost.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags)
        {
            var breaks = flags == FromHtmlOptions.ModeCompact ? "\n" : "\n\n";
            var text = Regex.Replace(source, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"</(p|div|h[1-6]|li)>\s*", breaks, RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]*>", string.Empty);
            return new Spanned(WebUtility.HtmlDecode(text).TrimEnd('\n'));
        }

        private class Spanned : ISpanned
        {
            private readonly string _text;

            public Spanned(string text)
            {
                _text = text;
            }

            public override string ToString() => _text;
        }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color Argb(int alpha, int red, int green, int blue) => new Color((alpha << 24) | (red << 16) | (green << 8) | blue);

        public int ToArgb() => _argb;
    }

    public class Insets : Java.Lang.Object
    {
        private Insets(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public int Left { get; }

        public int Top { get; }

        public int Right { get; }

        public int Bottom { get; }

        public static Insets Of(int left, int top, int right, int bottom) => new Insets(left, top, right, bottom);
    }

    /// <summary>An image held as the bytes that it was loaded from.</summary>
    public class Bitmap : Java.Lang.Object
    {
        private readonly byte[] _bytes;

        internal Bitmap(byte[] bytes)
        {
            _bytes = bytes;
        }

        /// <summary>
        /// Format and quality are ignored and the loaded bytes are written unchanged, where Android
        /// re-encodes the image in the format asked for.
        /// </summary>
        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            stream.Write(_bytes, 0, _bytes.Length);
            return true;
        }

        public enum CompressFormat
        {
            Jpeg = 0,
            Png = 1,
        }
    }
}

namespace Android.Graphics.Drawables
{
    /// <summary>A drawable resource, known by its id.</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable(int resourceId)
        {
            ResourceId = resourceId;
        }

        public int ResourceId { get; }
    }
}
