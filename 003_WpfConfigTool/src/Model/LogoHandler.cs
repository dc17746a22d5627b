/*
 * Checks an image file's size against fixed limits and converts the image into a packed binary
 * logo file with 2 bits per pixel. SizeAccepted and ConvertBitmapToBinFile each open the file at
 * _fileName on their own, and both report problems by appending to errorList, which nothing here
 * clears, so messages from several calls add up. The conversion does not check the size itself, so
 * the 320 by 199 limit holds only if SizeAccepted has been checked first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;

namespace WpfConfigTool.Model
{
    class LogoHandler
    {
        private const int MAX_IMAGE_WIDTH = 320;
        private const int MAX_IMAGE_HEIGHT = 199;
        private string _fileName;
        /// <summary>
        /// Callers read this after a false result, but a width warning can also be present when
        /// SizeAccepted returns true.
        /// </summary>
        public List<string> errorList = new List<string>();

        public LogoHandler(string fileName)
        {
            _fileName = fileName;
        }

        /// <summary>
        /// Returns false at the first dimension over its limit and records only that one message. A
        /// width of 318 passes both limits, but 318 % 4 = 2 adds a warning while the method still
        /// returns true. Exceptions from loading the image are not caught here.
        /// </summary>
        public bool SizeAccepted()
        {
            bool isAccepted = false;

            Image _imageSize = Image.FromFile(_fileName);

            if (_imageSize.Width > MAX_IMAGE_WIDTH)
            {
                errorList.Add(string.Format("Image width: {0} (pixels) is too big!\n\nSee maximum limit of {1}", _imageSize.Width, MAX_IMAGE_WIDTH));
                return isAccepted;
            }
            
            if (_imageSize.Height > MAX_IMAGE_HEIGHT)
            {
                errorList.Add(string.Format("Image Height: {0} (pixels) is too big!\n\nSee maximum limit of {1}", _imageSize.Height, MAX_IMAGE_HEIGHT));
                return isAccepted;
            }
            
            if (_imageSize.Width % 4 > 0)
            {
	            errorList.Add(string.Format("Image width: {0} (pixels)\n\n It is recommended that the widht is a multiple of 4.", _imageSize.Width));
            }

            isAccepted = true;
            return isAccepted;
        }

        /// <summary>
        /// Always writes UserLogo.bin beside the executable and overwrites any earlier
        /// file. Errors go into errorList and the method returns false.
        /// </summary>
        public bool ConvertBitmapToBinFile()
        {
            bool isAccepted = true;
            // The file is created and truncated before conversion starts, so a failed conversion
            // leaves only the bytes written before the error.
            var stream = File.Open(Path.Combine(Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location), "UserLogo.bin"), System.IO.FileMode.Create);
            try
            {
                // Convert image from bitmap to bin
                using (BinaryWriter binWriter = new BinaryWriter(stream))
                {
                    // Also returns false when ConvertBitmapToBin caught its own error, which this
                    // method passes on.
                    isAccepted = ConvertBitmapToBin(binWriter);
                    binWriter.Close();
                }
            }
            catch (Exception ex)
            {
                errorList.Add(ex.Message);
                return false;
            }

            return isAccepted;
        }

        /// <summary>
        /// Writes a 4-byte header, then each row packed four pixels per byte, filling the most
        /// significant bit pair first. A row of width 10 takes 3 bytes, and the last of them holds
        /// two pixels plus zero bits.
        /// </summary>
        private bool ConvertBitmapToBin(BinaryWriter binWriter)
        {
            bool isAccepted = true;
            Bitmap bmp = new Bitmap(_fileName);

            try
            {
                // Set header:
                binWriter.Write((byte)(bmp.Height / 256));               // Height byte1
                binWriter.Write((byte)(bmp.Height % 256));               // Heigt byte2
                binWriter.Write((byte)(bmp.Width / 256));                // Width byte1
                binWriter.Write((byte)(bmp.Width % 256));                // Width byte2

                for (int y = 0; y < bmp.Height; y++)
                {
                    // temp masks the 2-bit slot for the current pixel: it starts at the top two
                    // bits and moves right by 2 for each pixel.
                    int temp = 0xC0;
                    int ibyte = 0;
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        Color pixel = bmp.GetPixel(x, y);
                        uint argb = (uint)pixel.ToArgb();
                        // Comparing the whole ARGB value ranks opaque pixels by red first, then
                        // green, then blue. Any pixel with alpha below 0xFF falls under this first
                        // threshold and leaves its slot at 0.
                        if ((argb >= 0xFF2A2A2Au))
                        {
                            // Darker to lighter bands give slot values 1, 2 and 3. For example,
                            // 0xFF808080 lands in the middle band, so at the first pixel it sets
                            // 0xC0 & 0xAA = 0x80.
                            if ((argb < 0xFF7F7F7Fu))
                                ibyte |= (int)(temp & 0x55);
                            else if ((argb < 0xFFD4D4D4u))
                                ibyte |= (int)(temp & 0xAA);
                            else
                                ibyte |= (int)(temp);
                        }

                        temp >>= 2;
                        if (temp == 0)			// the shift register is empty
                        {
                            binWriter.Write((byte)ibyte);
                            temp = 0xC0;
                            ibyte = 0;
                        }

                    }   // end for x
                    // Flushes a partly filled last byte, so every row starts on a fresh byte.
                    if (temp != 0xC0)
                        binWriter.Write((byte)ibyte);
                }
            }
            catch (Exception ex)
            {

                errorList.Add(ex.Message);
                return false;
            }


            return isAccepted;
        }
    }
}
