/*
 * Upload helpers: an extension check, a collision-resistant file name, a plain save and a centred
 * cover-crop resize, plus a text-to-slug helper, AES encryption keyed from the app settings, and a
 * string-only property bag. Nothing here keeps state between calls. CustomFileName is the only
 * method that depends on another, using ReplaceFunc.Alias for the name part.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace CommonFunc
{
    public static class UploadFunc
    {
        /// <summary>
        /// Path.GetExtension keeps the leading dot, so the entries in format must carry it too. For
        /// example, ".jpg, .PNG" accepts "a.png" after trimming and lowercasing. The caller must
        /// compare the result with the literal "success".
        /// </summary>
        public static string CheckUploadFileExt(HttpPostedFileBase file, string format)
        {
            string ext = Path.GetExtension(file.FileName).ToLower();
            return format.Split(',').Any(f => f.Trim().ToLower() == ext) ? "success" : "Invalid file format ! (Allowed | " + format + " |)";
        }

        public static void SaveAsOptimised(HttpPostedFileBase file, string path)
        {
            file.SaveAs(path);
        }

        /// <summary>
        /// "My Photo!.JPG" with prefix "c_" becomes "c_my-photo-" followed by a timestamp to the
        /// millisecond and ".jpg". Two uploads of the same name therefore differ unless they come
        /// within the same millisecond.
        /// </summary>
        public static string CustomFileName(HttpPostedFileBase file, string prefix)
        {
            return prefix + ReplaceFunc.Alias(Path.GetFileNameWithoutExtension(file.FileName)) + "-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + Path.GetExtension(file.FileName).ToLower();
        }

        public static void resizeImageCrop(string sourcePath, string destinationPath, string newFileName, string fileName, int width, int height)
        {
            using (Image source = Image.FromFile(Path.Combine(sourcePath, fileName)))
            using (Bitmap result = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(result))
            {
                // The larger ratio makes the image cover the whole target, and the centring crops
                // the overflow. For a 400x200 source going to 100x100, scale is max(0.25, 0.5) =
                // 0.5, so the image is drawn 200x100 at x = -50 and only its middle 100 pixels are
                // kept.
                float scale = Math.Max((float)width / source.Width, (float)height / source.Height);
                float w = source.Width * scale, h = source.Height * scale;
                g.DrawImage(source, (width - w) / 2, (height - h) / 2, w, h);
                result.Save(Path.Combine(destinationPath, newFileName), source.RawFormat);
            }
        }
    }

    public static class ReplaceFunc
    {
        public static string Alias(string text)
        {
            // Runs of any character outside a-z0-9 collapse to one dash, so non-ASCII letters
            // split words: "Søk" gives "s-k". Null gives "".
            return Regex.Replace((text ?? "").Trim().ToLower(), "[^a-z0-9]+", "-").Trim('-');
        }
    }

    public static class SecurityFunc
    {
        public static string HtmlDecode(string text)
        {
            return HttpUtility.HtmlDecode(text);
        }

        public static string Encrypt(string text, bool useHashing)
        {
            // Without hashing, the setting's UTF-8 length must be 16, 24 or 32 bytes, or assigning
            // aes.Key throws. With hashing, SHA-256 always yields a 32-byte key.
            byte[] key = Encoding.UTF8.GetBytes(System.Configuration.ConfigurationManager.AppSettings["SecurityKey"]);
            if (useHashing)
            {
                using (SHA256 sha = SHA256.Create()) { key = sha.ComputeHash(key); }
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.GenerateIV();
                byte[] data = Encoding.UTF8.GetBytes(text);
                // The output is the 16-byte random IV followed by the ciphertext, so a decryptor
                // must split off the first 16 bytes. A 5-byte text pads to one 16-byte block,
                // giving 32 bytes, which is 44 Base64 characters.
                return Convert.ToBase64String(aes.IV.Concat(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length)).ToArray());
            }
        }
    }

    public class IpProperties
    {
        public string Status { get; set; }
        public string Country { get; set; }
        public string CountryCode { get; set; }
        public string Region { get; set; }
        public string RegionName { get; set; }
        public string City { get; set; }
        public string Zip { get; set; }
        public string Lat { get; set; }
        public string Lon { get; set; }
        public string TimeZone { get; set; }
        public string ISP { get; set; }
        public string ORG { get; set; }
        public string AS { get; set; }
        public string Query { get; set; }
    }
}
