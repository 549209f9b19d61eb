/*
 * Converts, encodes and transforms images between GDI+ bitmaps, WPF bitmap sources and files. The
 * file-based operations read the bytes, decode them with CreateImage, apply a transform, choose an
 * encoder from the lower-cased file extension in GetEncodedImageData and write the bytes back to
 * the same path. The in-memory methods return WPF sources such as CroppedBitmap or
 * TransformedBitmap that wrap their input and write nothing. GDI-to-WPF conversion goes through a
 * native bitmap handle that DeleteObject frees.
 */
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace TORBENIX.Basics {
  public class ImageHelper {
    #region methods DLL import

    /// <summary>
    /// Frees the native GDI handle that Bitmap.GetHbitmap creates; ConvertGdiBitmapToWpfBitmap
    /// calls it for each handle it makes.
    /// </summary>
    [DllImport("gdi32.dll")]
    public static extern bool DeleteObject(IntPtr hObject);

    #endregion

    #region methods saveImage

    /// <summary>
    /// The format follows the extension, so "photo.JPG" becomes ".jpg" and gets a JPEG encoder; an
    /// unknown or missing extension falls back to PNG, and an existing file is overwritten.
    /// </summary>
    public static void SaveBitmaptToFile(BitmapSource image, String filename) {
      SaveImageData(GetEncodedImageData(image, Path.GetExtension(filename).ToLowerInvariant()), filename);
    }

    public static void SaveBitmaptToJpg(BitmapSource image, String filename) {
      SaveImageData(GetEncodedImageData(image, ".jpg"), filename);
    }

    /// <summary>
    /// The bytes of a GDI image encoded in the given format.
    /// </summary>
    public static byte[] ConvertImage(System.Drawing.Image image, System.Drawing.Imaging.ImageFormat format) {
      using (MemoryStream stream = new MemoryStream()) {
        image.Save(stream, format);
        return stream.ToArray();
      }
    }

    public static BitmapSource ConvertGdiBitmapToWpfBitmap(System.Drawing.Bitmap source) {
      // GetHbitmap allocates a native GDI bitmap that the garbage collector does not track, so the
      // finally block releases it whether or not the WPF conversion throws.
      IntPtr hBitmap = source.GetHbitmap();

      try {
        return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
      } finally {
        DeleteObject(hBitmap);
      }
    }

    #endregion

    #region methods resizeImage

    private static void ResizeImage(String filename, Int32 width, Int32 height) {
      BitmapSource image = CreateImage(LoadImageData(filename), width, height);
      SaveImageData(GetEncodedImageData(image, Path.GetExtension(filename).ToLowerInvariant()), filename);
    }

    #endregion

    #region methods cropImage

    /// <summary>
    /// Crops a centred rectangle. Portrait images keep their full width with height = width * ar;
    /// landscape images keep their full height with width = height / ar. When that exceeds the image,
    /// the other dimension is kept in full instead. For example, 1000x500 with
    /// ar 0.5 gives 1000x500.
    /// </summary>
    public static ImageSource CropImage(BitmapImage image, Double ar, Size targetSize) {
      // Example with a portrait 400x800 image and ar 2.5: w = 400 and h = 1000, which exceeds 800,
      // so h becomes 800 and w becomes 320, and the crop starts at x = 40, y = 0.
      Int32 w, h;

      if (image.PixelWidth < image.PixelHeight) {
        w = image.PixelWidth;
        h = (Int32)(w * ar);
      } else {
        h = image.PixelHeight;
        w = (Int32)(h / ar);
      }

      if (h > image.PixelHeight) {
        h = image.PixelHeight;
        w = (Int32)(h / ar);
      }
      // Catches widths that the earlier steps pushed past the image: for 1000x500 with ar 0.25, w
      // = 2000 is clamped to 1000 and h becomes 250.
      if (w > image.PixelWidth) {
        w = image.PixelWidth;
        h = (Int32)(w * ar);
      }

      // Integer division centres the rectangle; when the leftover is odd, the extra pixel ends up
      // on the right or bottom, e.g. 401 wide with w 320 leaves 40 on the left and 41 on the
      // right.
      CroppedBitmap croppedImage = new CroppedBitmap(image, new Int32Rect((image.PixelWidth - w) / 2, (image.PixelHeight - h) / 2, w, h));
      return croppedImage;
    }

    private static void CropImage(String filename) {
    }

    #endregion

    #region methods rotateImage

    public static ImageSource RotateImage(BitmapImage image, Double angle) {
      TransformedBitmap tb = new TransformedBitmap(image, new RotateTransform(angle));
      return tb;
    }

    private static void RotateImage(String filename, Double angle) {
      // Decode sizes of 0 keep the image at its stored pixel size.
      BitmapSource image = CreateImage(LoadImageData(filename), 0, 0);
      TransformedBitmap rotated = new TransformedBitmap(image, new RotateTransform(angle));
      SaveImageData(GetEncodedImageData(rotated, Path.GetExtension(filename).ToLowerInvariant()), filename);
    }

    #endregion

    #region methods flipImage

    private static void FlipImage(String filename, Boolean isHorizontalFlip) {
      BitmapSource image = CreateImage(LoadImageData(filename), 0, 0);
      // A scale of -1 on one axis mirrors along it: the horizontal flip negates X and the vertical
      // flip negates Y.
      ScaleTransform flip = isHorizontalFlip ? new ScaleTransform(-1, 1) : new ScaleTransform(1, -1);
      TransformedBitmap flipped = new TransformedBitmap(image, flip);
      SaveImageData(GetEncodedImageData(flipped, Path.GetExtension(filename).ToLowerInvariant()), filename);
    }

    #endregion

    #region methods loadImage

    private static Byte[] LoadImageData(String filePath) {
      return File.ReadAllBytes(filePath);
    }

    #endregion

    #region methods saveImage

    private static void SaveImageData(Byte[] imageData, String filePath) {
      File.WriteAllBytes(filePath, imageData);
    }

    #endregion


    /// <summary>
    /// Goes through PNG bytes so that CreateImage can resample at decode time to the requested
    /// size.
    /// </summary>
    public static BitmapSource ResizeImage(BitmapImage imageData, Int32 decodePixelWidth, Int32 decodePixelHeight) {
      return CreateImage(GetEncodedImageData(imageData, ".png"), decodePixelWidth, decodePixelHeight);
    }

    public static BitmapSource ResizeBitmap2(BitmapSource source, Int32 nWidth, Int32 nHeight) {
      // The scale factors are computed in double so that integer pixel sizes do not truncate:
      // 200x100 to 100x100 gives ScaleX 0.5 and ScaleY 1, so aspect ratio is not kept.
      return new TransformedBitmap(source, new ScaleTransform(nWidth / (Double)source.PixelWidth, nHeight / (Double)source.PixelHeight));
    }

    private static BitmapSource CreateImage(Byte[] imageData, Int32 decodePixelWidth, Int32 decodePixelHeight) {
      BitmapImage imageSource = new BitmapImage();

      using (MemoryStream memoryStreamSource = new MemoryStream(imageData)) {
        imageSource.BeginInit();
        // A value of 0 leaves that dimension unconstrained; if only one of the two is set, the
        // other follows the image's aspect ratio.
        imageSource.DecodePixelWidth = decodePixelWidth;
        imageSource.DecodePixelHeight = decodePixelHeight;
        // OnLoad makes EndInit read the whole stream into the image, which lets the MemoryStream
        // be disposed at the end of the using block while the returned image stays usable.
        imageSource.CacheOption = BitmapCacheOption.OnLoad;
        imageSource.StreamSource = memoryStreamSource;
        imageSource.EndInit();
      }

      return imageSource;
    }

    private static Byte[] GetEncodedImageData(ImageSource image, String preferredFormat) {
      Byte[] result = null;
      BitmapEncoder encoder;

      // Keys include the leading dot and are lower case, as Path.GetExtension plus
      // ToLowerInvariant supply; any other string gets PNG.
      switch (preferredFormat) {
        case ".jpg":
        case ".jpeg":
          encoder = new JpegBitmapEncoder();
          break;

        case ".bmp":
          encoder = new BmpBitmapEncoder();
          break;

        case ".gif":
          encoder = new GifBitmapEncoder();
          break;

        case ".tif":
        case ".tiff":
          encoder = new TiffBitmapEncoder();
          break;

        default:
          encoder = new PngBitmapEncoder();
          break;
      }

      // For an ImageSource that is not a BitmapSource, such as a drawing image, nothing is encoded
      // and the result is null.
      if (image is BitmapSource) {

        using (MemoryStream memoryStream = new MemoryStream()) {
          encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image));
          encoder.Save(memoryStream);
          result = memoryStream.ToArray();
        }
      }
      return result;
    }
  }
}
