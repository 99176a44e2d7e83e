/*
 * Holds a process-wide autoscale factor and builds check box icons sized to it.
 * DefaultAutoScaleFactor reports 1x1 until SetDefaultAutoScaleFactor stores values with both axes
 * nonzero. The icon size and the cache key both read that factor, so the factor should be set
 * before CreateCheckBoxIconList is called. Icons are rendered with CheckBoxRenderer and cached by
 * size and state only after Initialize has created the dictionary; before that, each request draws
 * a new bitmap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace SelveFen.Forms
{
    public class FormAttribute
    {
        /// <summary>
        /// A default SizeF is 0x0, which the getter treats as not set.
        /// </summary>
        private static SizeF defaultAutoScaleFactor = new SizeF();
        /// <summary>
        /// Stays null until Initialize runs, and each Initialize call replaces it, dropping earlier
        /// entries.
        /// </summary>
        private static Dictionary<string, System.Drawing.Image> iconImages;

        public static void Initialize()
        {
            iconImages = new Dictionary<string, System.Drawing.Image>();
        }

        public static SizeF DefaultAutoScaleFactor
        {
            get
            {
                // Both axes must be nonzero. A factor of (1.5, 0) reports 1x1.
                if (defaultAutoScaleFactor.Width != 0f && defaultAutoScaleFactor.Height != 0f)
                {
                    return defaultAutoScaleFactor;
                }
                return new SizeF(1f, 1f);
            }
        }

        public static void SetDefaultAutoScaleFactor(SizeF scaleFactor)
        {
            defaultAutoScaleFactor = scaleFactor;
        }

        public static ImageList CreateCheckBoxIconList()
        {
            // Only the Height axis is used, and the cast truncates: 1.3*16=20.8 gives 20 pixels.
            int iconSize = (int)(DefaultAutoScaleFactor.Height * 16d);
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(iconSize, iconSize);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            imageList.Images.Add("Unchecked", GetCheckBoxIcon(CheckState.Unchecked));
            imageList.Images.Add("Checked", GetCheckBoxIcon(CheckState.Checked));
            imageList.Images.Add("Indeterminate", GetCheckBoxIcon(CheckState.Indeterminate));
            return imageList;
        }

        private static System.Drawing.Image GetCheckBoxIcon(CheckState state)
        {
            int iconSize = (int)(DefaultAutoScaleFactor.Height * 16d);
            string arg = string.Format("CheckBox({0})", state);
            // The key holds the size and the lower-cased state text, for example
            // "20:checkbox(checked)", so each scale caches its own images.
            string key = string.Format("{0}:{1}", iconSize, arg.ToLowerInvariant());
            if (iconImages == null)
            {
                return CreateCheckBoxIcon(state);
            }
            if (!iconImages.ContainsKey(key))
            {
                iconImages.Add(key, CreateCheckBoxIcon(state));
            }
            return iconImages[key];
        }

        private static System.Drawing.Image CreateCheckBoxIcon(CheckState state)
        {
            CheckBoxState checkBoxState;
            if (state == CheckState.Checked)
            {
                checkBoxState = CheckBoxState.CheckedNormal;
            }
            else
            {
                // Any state other than Checked or Unchecked, which means Indeterminate, draws the
                // mixed glyph.
                checkBoxState = state == CheckState.Unchecked ? CheckBoxState.UncheckedNormal : CheckBoxState.MixedNormal;
            }
            int iconSize = (int)(DefaultAutoScaleFactor.Height * 16d);
            Bitmap bitmap = new Bitmap(iconSize, iconSize, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, checkBoxState);
            int center = iconSize / 2;
            // Centres the glyph in the square by subtracting half its size from the middle, using
            // integer division.
            int glyphTop = center - glyphSize.Height / 2;
            Point point = new Point(center - glyphSize.Width / 2, glyphTop);
            graphics.Clear(Color.Transparent);
            CheckBoxRenderer.DrawCheckBox(graphics, point, checkBoxState);
            if (DefaultAutoScaleFactor.Height == 1f)
            {
                return bitmap;
            }
            // Stretches the bitmap, which is already iconSize wide, by the same ratio again. With
            // Height 1.5, the DPI becomes 144 and a 24-pixel bitmap becomes 36 pixels.
            System.Drawing.Image image = Scale(96u, (uint)(DefaultAutoScaleFactor.Height * 96d), bitmap);
            bitmap.Dispose();
            return image;
        }

        private static int Scale(uint beforeDpi, uint afterDpi, int beforeValue)
        {
            // Multiplies by afterDpi/beforeDpi and rounds. For example, 10 at 96 to 144 DPI gives
            // 15.
            return (int)Math.Round((double)afterDpi / beforeDpi * beforeValue);
        }

        private static double Scale(uint beforeDpi, uint afterDpi, double beforeValue)
        {
            return (double)afterDpi / beforeDpi * beforeValue;
        }

        private static System.Drawing.Image Scale(uint beforeDpi, uint afterDpi, System.Drawing.Image beforeImage)
        {
            // Redraws the image stretched onto a new transparent 32-bit ARGB bitmap. The source
            // image is left undisposed, so the caller still owns it.
            double ratio = (double)afterDpi / beforeDpi;
            int width = (int)Math.Round(beforeImage.Width * ratio);
            int height = (int)Math.Round(beforeImage.Height * ratio);
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.Transparent);
            graphics.DrawImage(beforeImage, 0, 0, width, height);
            graphics.Dispose();
            return bitmap;
        }

        public FormAttribute()
        {
        }
    }
}
