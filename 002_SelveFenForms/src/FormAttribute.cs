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
        /// Holds the auto-scale factor set by the host. An unset or zero value reads as 1 through
        /// DefaultAutoScaleFactor.
        /// </summary>
        private static SizeF defaultAutoScaleFactor = new SizeF();
        private static Dictionary<string, System.Drawing.Image> iconImages;

        /// <summary>
        /// Until this runs, check-box icons are rebuilt on every request instead of cached.
        /// </summary>
        public static void Initialize()
        {
            iconImages = new Dictionary<string, System.Drawing.Image>();
        }

        /// <summary>
        /// Returns 1 by 1 unless both components are non-zero, so a half-set factor never collapses
        /// icons to zero size.
        /// </summary>
        public static SizeF DefaultAutoScaleFactor
        {
            get
            {
                if (defaultAutoScaleFactor.Width != 0f && defaultAutoScaleFactor.Height != 0f)
                {
                    return defaultAutoScaleFactor;
                }
                SizeF result = new SizeF(1f, 1f);
                return result;
            }
        }

        public static void SetDefaultAutoScaleFactor(SizeF scaleFactor)
        {
            defaultAutoScaleFactor = scaleFactor;
        }

        /// <summary>
        /// Images are 16 pixels times the vertical factor, truncated, so factor 1.25 gives 20-pixel
        /// images. The keys "Unchecked", "Checked" and "Indeterminate" are how callers pick an
        /// image.
        /// </summary>
        public static ImageList CreateCheckBoxIconList()
        {
            int num = (int)(DefaultAutoScaleFactor.Height * 16d);
            ImageList imageList = new ImageList();
            imageList.ImageSize = new Size(num, num);
            imageList.ColorDepth = ColorDepth.Depth32Bit;
            string key = "Unchecked";
            imageList.Images.Add(key, GetCheckBoxIcon(CheckState.Unchecked));
            string key2 = "Checked";
            imageList.Images.Add(key2, GetCheckBoxIcon(CheckState.Checked));
            string key3 = "Indeterminate";
            imageList.Images.Add(key3, GetCheckBoxIcon(CheckState.Indeterminate));
            return imageList;
        }

        private static System.Drawing.Image GetCheckBoxIcon(CheckState state)
        {
            int num = (int)(DefaultAutoScaleFactor.Height * 16d);
            string arg = string.Format("CheckBox({0})", state);
            // The cache key includes the pixel size, so a factor change creates fresh icons
            // instead of reusing ones of the old size.
            string key = string.Format("{0}:{1}", num, arg.ToLowerInvariant());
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

        /// <summary>
        /// The glyph is drawn centred in a transparent canvas already sized for the scale factor,
        /// and the result is then stretched by the same factor again. At factor 1 it is returned
        /// unchanged.
        /// </summary>
        private static System.Drawing.Image CreateCheckBoxIcon(CheckState state)
        {
            CheckBoxState checkBoxState;
            if (state == CheckState.Checked)
            {
                checkBoxState = CheckBoxState.CheckedNormal;
            }
            else
            {
                checkBoxState = state == CheckState.Unchecked ? CheckBoxState.UncheckedNormal : CheckBoxState.MixedNormal;
            }
            int num = (int)(DefaultAutoScaleFactor.Height * 16d);
            Bitmap bitmap = new Bitmap(num, num, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            Size glyphSize = CheckBoxRenderer.GetGlyphSize(graphics, checkBoxState);
            int num2 = num / 2;
            int num3 = num2 - glyphSize.Height / 2;
            Point point = new Point(num2 - glyphSize.Width / 2, num3);
            Color color = Color.Transparent;
            graphics.Clear(color);
            CheckBoxRenderer.DrawCheckBox(graphics, point, checkBoxState);
            if (DefaultAutoScaleFactor.Height == 1f)
            {
                return bitmap;
            }
            // This treats 96 DPI as the base, so factor 1.5 maps to 144 DPI.
            System.Drawing.Image image = Scale(96u, (uint)(DefaultAutoScaleFactor.Height * 96d), bitmap);
            bitmap.Dispose();
            return image;
        }

        private static int Scale(uint beforeDpi, uint afterDpi, int beforeValue)
        {
            return (int)Math.Round((double)afterDpi / beforeDpi * beforeValue);
        }

        private static double Scale(uint beforeDpi, uint afterDpi, double beforeValue)
        {
            return (double)afterDpi / beforeDpi * beforeValue;
        }

        /// <summary>
        /// Returns a new transparent 32-bit bitmap resized by afterDpi / beforeDpi with each side
        /// rounded. The caller still owns and disposes beforeImage.
        /// </summary>
        private static System.Drawing.Image Scale(uint beforeDpi, uint afterDpi, System.Drawing.Image beforeImage)
        {
            double num = (double)afterDpi / beforeDpi;
            double d = beforeImage.Width * num;
            int num2 = (int)Math.Round(d);
            double d2 = beforeImage.Height * num;
            int num3 = (int)Math.Round(d2);
            Bitmap bitmap = new Bitmap(num2, num3, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            Color color = Color.Transparent;
            graphics.Clear(color);
            graphics.DrawImage(beforeImage, 0, 0, num2, num3);
            graphics.Dispose();
            return bitmap;
        }

        public FormAttribute()
        {
        }
    }
}
