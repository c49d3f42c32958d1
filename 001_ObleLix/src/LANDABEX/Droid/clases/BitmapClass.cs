/*
 * Loads the scmfilemanager_100px drawable downsampled. First decode only its bounds to get the
 * size, then compute a power-of-two InSampleSize, then decode for real with the same options
 * object. LoadScaledDownBitmapForDisplayAsync relies on OutWidth and OutHeight already being
 * filled, so GetBitmapOptionsOfImageAsync must run first.
 */
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using System;
using System.Threading.Tasks;


namespace LANDABEX.Droid.clases
{
    public class BitmapClass
    {
        public static async Task<BitmapFactory.Options> GetBitmapOptionsOfImageAsync(Resources res)
        {
            BitmapFactory.Options options = new BitmapFactory.Options();
            // A bounds-only decode fills OutWidth and OutHeight without loading pixels. Only the
            // options object carries the result out.
            options.InJustDecodeBounds = true;
            Bitmap result = await BitmapFactory.DecodeResourceAsync(res, Resource.Drawable.scmfilemanager_100px, options);
            int height = options.OutHeight;
            int width = options.OutWidth;
            return options;

        }

        /// <summary>
        /// Example: a 400x300 image with 100x100 requested gives halves of 200 and 150. The loop
        /// passes at 1, giving 2, then stops because 150/2 = 75 is not above 100. It returns 2,
        /// decoding to 200x150, which still covers the request. An image no larger than the request
        /// returns 1.
        /// </summary>
        public static int CalculateInSampleSize(BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Raw height and width of image
            float height = options.OutHeight;
            float width = options.OutWidth;
            double inSampleSize = 1D;

            if (height > reqHeight || width > reqWidth)
            {

                int halfHeight = (int)(height / 2);
                int halfWidth = (int)(width / 2);

                // Calculate the largest inSampleSize value that is a power of 2 and keeps both
                // height and width larger than the requested height and width.
                while ((halfHeight / inSampleSize) > reqHeight
                        && (halfWidth / inSampleSize) > reqWidth)
                {
                    inSampleSize *= 2;
                }
            }

            return (int)inSampleSize;
        }

        public static async Task<Bitmap> LoadScaledDownBitmapForDisplayAsync(Resources res, BitmapFactory.Options options, int reqWidth, int reqHeight)
        {
            // Calculate inSampleSize
            options.InSampleSize = CalculateInSampleSize(options, reqWidth, reqHeight);

            // Decode bitmap with inSampleSize set
            options.InJustDecodeBounds = false;

            return await BitmapFactory.DecodeResourceAsync(res, Resource.Drawable.scmfilemanager_100px, options);
        }
    }
}
