/*
 * Scales and places GDI+ images inside fixed-size canvases, with helpers to copy, recolour and
 * describe images and to convert between GDI+ bitmaps and WPF bitmap sources. The core path is
 * PlaceImageInRectangle. GetDestinationRectangle turns the source size and display aspect into a
 * target rectangle, either fitted whole (letterboxed) or filling the canvas with the overflow cut
 * off (pan-scan). The image is then copied to 32-bit ARGB, stretched to that rectangle's size and
 * drawn centred on a canvas cleared to the background colour. The shorter overloads and the WPF
 * wrapper only fill in defaults or convert types before reaching that path.
 */
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Media;
using Size = System.Drawing.Size;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;

namespace TORBENIX.Basics {
    public class ImageScalingHelper {
        /// <summary>
        /// Passing this as sourceAspect makes GetDestinationRectangle use the image's own
        /// width/height ratio.
        /// </summary>
        public const float UseImageAspectRatio = 0.0f;

        /// <summary>
        /// Shared by all callers; PlaceImageInMiniPreview uses it as the canvas size, so it must be
        /// set to a non-empty size before that is called.
        /// </summary>
        static private Size _miniPreviewSize;
        static public Size MiniPreviewSize {
            get {
                return _miniPreviewSize;
            }
            set {
                _miniPreviewSize = value;
            }
        }


        public static string GetImageDescription(System.Drawing.Image image) {
            ImageFormat imageFormat = image.RawFormat;
            Int64 imageSize = image.GetCompressedImageFileSize(image.RawFormat);
            // Dividing pixel counts by pixels per millimetre gives the physical size in
            // millimetres shown at the end of the text.
            float pixWidth = image.Width / (float)UnitConversion.PixelsPerMillimeter;
            float pixHeight = image.Height / (float)UnitConversion.PixelsPerMillimeter;
            StringBuilder sb = new StringBuilder();
            // The first matching format wins; any raw format not listed is shown as UNKNOWN.
            sb.Append(imageFormat.Equals(ImageFormat.Bmp) ? "BMP" :
                imageFormat.Equals(ImageFormat.Emf) ? "EMF" :
                imageFormat.Equals(ImageFormat.Exif) ? "EXIF" :
                imageFormat.Equals(ImageFormat.Gif) ? "GIF" :
                imageFormat.Equals(ImageFormat.Icon) ? "ICON" :
                imageFormat.Equals(ImageFormat.Jpeg) ? "JPEG" :
                imageFormat.Equals(ImageFormat.MemoryBmp) ? "MEMORYBMP" :
                imageFormat.Equals(ImageFormat.Png) ? "PNG" :
                imageFormat.Equals(ImageFormat.Tiff) ? "TIFF" :
                imageFormat.Equals(ImageFormat.Wmf) ? "WMF" :
                "UNKNOWN");
            sb.Append(" ");
            // The zero section of "#,#;;'-'" prints a dash when the compressed size is 0; other
            // sizes get the current culture's group separators.
            sb.Append(imageSize.ToString("#,#;;'-'"));
            sb.Append(" bytes");
            sb.Append(" ");
            sb.Append(image.Width);
            sb.Append(" x ");
            sb.Append(image.Height);
            sb.Append(" pixel");
            sb.Append(" / ");
            sb.Append(pixWidth.ToString("#0.0#"));
            sb.Append(" x ");
            sb.Append(pixHeight.ToString("#0.0#"));
            sb.Append(" mm");
            return sb.ToString();
        }


        public static System.Drawing.Image LoadImageFromFile(string source) {
            if (string.IsNullOrEmpty(source)) return null;
            System.Drawing.Image img = System.Drawing.Image.FromFile(source);
            // The two half-turns cancel out, leaving the pixels as loaded.
            img.RotateFlip(RotateFlipType.Rotate180FlipNone);
            img.RotateFlip(RotateFlipType.Rotate180FlipNone);
            return img;
        }

        public static Bitmap CopyBitmap(System.Drawing.Image source, System.Drawing.Rectangle part) {
            // The source region part is drawn into a bitmap of the same size, so the copy is pixel
            // for pixel.
            Bitmap bmNew = new Bitmap(part.Width, part.Height);

            using (Graphics g = Graphics.FromImage(bmNew)) {
                g.DrawImage(source, new System.Drawing.Rectangle(0, 0, bmNew.Width, bmNew.Height), part, GraphicsUnit.Pixel);
            }
            return bmNew;
        }

        public static System.Drawing.Image CopyBitmap32(System.Drawing.Image source) {
            return CopyBitmap32AsBitmap(source);
        }

        public static Bitmap CopyBitmap32AsBitmap(System.Drawing.Image source) {
            // Graphics.FromImage cannot draw on indexed pixel formats, so a 32bpp ARGB copy gives
            // a drawable image whatever the source format.
            Bitmap bmNew = new Bitmap(source.Width, source.Height, PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(bmNew)) {
                g.DrawImage(source, 0, 0, source.Width, source.Height);
            }
            return bmNew;
        }

        public static System.Drawing.Image CopyBitmap(System.Drawing.Image source) {
            // A null image is returned unchanged.
            if (source == null) return source;
            Bitmap bmNew = new Bitmap(source.Width, source.Height);

            using (Graphics g = Graphics.FromImage(bmNew)) {
                g.DrawImage(source, 0, 0, source.Width, source.Height);
            }
            return bmNew;
        }

        public static System.Drawing.Image IncreaseContrast(System.Drawing.Image image, float contrastfactor) {
            Bitmap destBmp = image.Clone() as Bitmap;
            ImageAttributes imgAttribs = new ImageAttributes();

            // Multiplies red, green and blue by contrastfactor and keeps alpha; channels run from
            // 0 to 1 and clamp, so a factor of 1.5 turns 0.4 into 0.6 and 0.8 into 1.0.
            float[][] matrix = 
			{ 
				new float[]{contrastfactor, 0, 0, 0, 0}, 
				new float[]{0, contrastfactor, 0, 0, 0}, 
				new float[]{0, 0, contrastfactor, 0, 0}, 
				new float[]{0, 0, 0, 1.0f, 0}, 
				new float[]{0, 0, 0, 0, 1} 
			}; // end of matrix 

            ColorMatrix caMatrix = new ColorMatrix(matrix); 
            imgAttribs.SetColorMatrix(caMatrix); 
            Rectangle areaToApply = new Rectangle(0,0,image.Width,image.Height); 
            Graphics result = Graphics.FromImage( destBmp ); 
            // Draws the clone onto itself through the colour matrix, so the result replaces the
            // clone's own pixels.
            result.DrawImage( destBmp, areaToApply, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, imgAttribs ); 
            return destBmp; 
        }

        public static System.Drawing.Image PlaceImageInMiniPreview(System.Drawing.Image image, double sourceAspect) {
            // Letterboxed on black, and not enlarged when the image already fits MiniPreviewSize.
            return PlaceImageInRectangle(image, sourceAspect, MiniPreviewSize, true, true, Color.Black);
        }

        public static System.Drawing.Image PlaceImageInRectangle(System.Drawing.Image image, double sourceAspect, Size size, bool letterboxed) {
            // Color.Empty is fully transparent, so canvas areas the image does not cover stay
            // transparent in the 32bpp ARGB result.
            return PlaceImageInRectangle(image, sourceAspect, size, letterboxed, false, Color.Empty);
        }

        public static System.Windows.Media.Imaging.BitmapSource PlaceImageInRectangleWpf(System.Drawing.Image image, double sourceAspect, System.Windows.Size size, bool letterboxed, bool dontGrow, System.Windows.Media.Color backColor) {
	   // WPF sizes are truncated to whole pixels and the WPF colour is copied channel by channel
	   // before the GDI+ path runs.
	   Bitmap bmp = (Bitmap)PlaceImageInRectangle(image, sourceAspect, new Size((int)size.Width, (int)size.Height), letterboxed, dontGrow, Color.FromArgb(backColor.A, backColor.R, backColor.G, backColor.B)); 
	   return DrawingBitmap2WPFBitmapSource(bmp);
	}

        public static Bitmap WPFBitmapSource2DrawingBitmap(BitmapSource src) {
	   // The stream is not disposed, because a GDI+ Bitmap built from a stream reads from it for
	   // the bitmap's lifetime.
	   MemoryStream ms = new MemoryStream();
	   var encoder = new PngBitmapEncoder();
	   encoder.Frames.Add(BitmapFrame.Create(src));
	   encoder.Save(ms);
	   ms.Flush();
	   Bitmap bmp = new Bitmap(ms);
	   return bmp;
         }

        public static WriteableBitmap DrawingBitmap2WPFBitmapSource(System.Drawing.Image img)
        {
	   WriteableBitmap bitmapSource;
	   using (MemoryStream memStream = new MemoryStream())
	   {
              img.Save(memStream, ImageFormat.Bmp);
              // Rewinds after Save so the decoder reads from the first byte.
              memStream.Position = 0;
              BitmapDecoder decoder = BmpBitmapDecoder.Create(memStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
              ImageSource imageSource = decoder.Frames[0];
              // WriteableBitmap copies the decoded frame while the stream is still open, so the
              // result stays usable after the using block.
              bitmapSource = new WriteableBitmap((BitmapSource)imageSource);
	   }
	   return bitmapSource;
        }

        public static System.Drawing.Image PlaceImageInRectangle(System.Drawing.Image image, double sourceAspect, Size size, bool letterboxed, bool dontGrow, Color backColor) {
            return PlaceImageInRectangle(image, sourceAspect, size, letterboxed, dontGrow, backColor, PixelFormat.Format32bppArgb, InterpolationMode.Bicubic);
        }

        public static System.Drawing.Image PlaceImageInRectangle(System.Drawing.Image image, double sourceAspect, Size size, bool letterboxed, bool dontGrow, Color backColor, PixelFormat pF, InterpolationMode ipMode) {

            if (image == null) return null;
            Rectangle rcBackground = GetDestinationRectangle(image.Size, sourceAspect, size, letterboxed, dontGrow);
            Size scaleRect = rcBackground.Size;
            // Works on a 32bpp copy, so the caller's image is neither changed nor disposed here.
            System.Drawing.Image sourceImage = CopyBitmap32(image);
            Bitmap bmNew;

            // Stretching is skipped only when the aspect is 0 and the computed width is 0, which
            // is the case for a zero-sized source.
            if (sourceAspect != 0.0 || scaleRect.Width != 0) {
                sourceImage = StretchImage(sourceImage, scaleRect.Width, scaleRect.Height, pF, ipMode);
            }
            // The canvas always has the full requested size; the rectangle may be smaller
            // (letterbox bars) or reach past the edges (pan-scan), and whatever falls outside is
            // clipped when drawn.
            bmNew = new Bitmap(size.Width, size.Height, pF);

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmNew)) {
                g.InterpolationMode = ipMode;
                g.Clear(backColor);
                g.DrawImageUnscaled(sourceImage, rcBackground.Left, rcBackground.Top, scaleRect.Width, scaleRect.Height);
            }
            // Only the intermediate copy is disposed; the returned canvas belongs to the caller.
            sourceImage.Dispose();
            return bmNew;
        }

        public static System.Drawing.Image StretchImage(System.Drawing.Image image, int width, int height) {
            return StretchImage(image, width, height, PixelFormat.Format32bppArgb);
        }

        public static System.Drawing.Image StretchImage(System.Drawing.Image image, int width, int height, PixelFormat pF) {
            return StretchImage(image, width, height, pF, InterpolationMode.Bicubic);
        }

        public static System.Drawing.Image StretchImage(System.Drawing.Image image, int width, int height, PixelFormat pF, InterpolationMode ipMode) {
            // A zero or negative width or height makes this constructor throw before the try; a
            // drawing failure inside the try is swallowed and the new, undrawn bitmap is returned.
            Bitmap newImage = new Bitmap(width, height, pF);
            try {
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(newImage)) {
                    gr.InterpolationMode = ipMode;
                    gr.DrawImage(image, 0, 0, width, height);
                }
            } catch {
            }
            return newImage;
        }

        public static Rectangle GetDestinationRectangle(Size sourceSize, double sourceAspect, Size size, bool letterboxed, bool dontGrow) {
            Rectangle result;
            // A zero source dimension returns a zero-area rectangle at the origin, which also
            // avoids dividing by zero below.
            if (sourceSize.Width == 0 || sourceSize.Height == 0) return new Rectangle(new Point(0, 0), sourceSize);
            if (sourceAspect == 0.0)
                sourceAspect = (double)sourceSize.Width / sourceSize.Height;

            Size borders = new Size(0, 0);

            if (letterboxed) {
                // The display width is the height times the aspect, so a 720x576 source with
                // aspect 16/9 is treated as 1024x576.
                borders = AdaptProportionalSizeLetterboxed(size, new Size((int)Math.Round(sourceSize.Height * sourceAspect), sourceSize.Height), dontGrow);
            } else {
                borders = AdaptProportionalSizePanScan(size, new Size((int)Math.Round(sourceSize.Height * sourceAspect), sourceSize.Height), dontGrow);
            }

            // Centres the result. For a 400x300 image in a 200x200 canvas with the aspect taken
            // from the image, letterbox gives (0, 25, 200, 150), while pan-scan gives 267x200 at
            // (-33, 0), which crops both sides.
            result = new Rectangle((size.Width - borders.Width) / 2, (size.Height - borders.Height) / 2, borders.Width, borders.Height);
            return result;
        }

        private static Size AdaptProportionalSizeLetterboxed(Size szMax, Size szReal, bool dontGrow) {
            // When the image is wider than the box, its width is set to the box width and its
            // height follows; otherwise its height fills the box and its width follows.
            bool isBoundingBoxWider = (float)szReal.Width / szReal.Height > (float)szMax.Width / szMax.Height;
            bool adaptWidth = isBoundingBoxWider;
            // with dontGrow an image that already fits keeps its own size
            if (dontGrow && szReal.Width <= szMax.Width && szReal.Height <= szMax.Height) return szReal;
            if (adaptWidth) {
                szReal.Height = (int)Math.Round(szMax.Width * szReal.Height / (float)szReal.Width);
                szReal.Width = szMax.Width;
            } else {
                szReal.Width = (int)Math.Round(szMax.Height * szReal.Width / (float)szReal.Height);
                szReal.Height = szMax.Height;
            }
            return szReal;
        }

        private static Size AdaptProportionalSizePanScan(Size szMax, Size szReal, bool dontGrow) {
            bool isBoundingBoxWider = (float)szMax.Width / szMax.Height > (float)szReal.Width / szReal.Height;
            // When the box is wider, width normally fills the box and the height overflows, but
            // with dontGrow and a source shorter than the box the height is matched instead. When
            // the box is not wider, height normally fills, but with dontGrow and a source no
            // taller than the box the width is matched. For example, a 100x100 source in a 200x100
            // box without dontGrow becomes 200x200, centred at (0, -50).
            bool adaptHeight = (isBoundingBoxWider) ? (dontGrow && szReal.Height < szMax.Height) : (dontGrow == false || szReal.Height > szMax.Height);
            if (adaptHeight) {
                szReal.Width = (int)Math.Round(szMax.Height * szReal.Width / (float)szReal.Height);
                szReal.Height = szMax.Height;
            } else {
                szReal.Height = (int)Math.Round(szMax.Width * szReal.Height / (float)szReal.Width);
                szReal.Width = szMax.Width;
            }
            return szReal;
        }

    }
}
