/*
 * Static helpers for an ASP.NET MVC site. They build dropdown lists from SQL queries, object lists
 * or literal strings and mark the selected values. They save uploaded and inline editor images,
 * resolve the request's language and thread culture, and store gallery images and their translated
 * titles through stored procedures. Some results go back to the caller through
 * HttpContext.Current.Items by way of the static properties lblmsg, ImageName and GalleryList, so
 * a caller reads them after UploadMultipleFiles or UploadData within the same request. Database
 * work goes through DataLayer.Instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Microsoft.ApplicationBlocks.Data;

public class Common
{
    /// <summary>
    /// These properties are static but are stored in HttpContext.Current.Items, so each value lasts
    /// only for the current request and is not shared between requests. They need an active HTTP
    /// context, and reading one that was never set gives null.
    /// </summary>
    public static String lblmsg { get { return HttpContext.Current.Items["lblmsg"] as String; } set { HttpContext.Current.Items["lblmsg"] = value; } }
    public static string ImageName { get { return HttpContext.Current.Items["ImageName"] as string; } set { HttpContext.Current.Items["ImageName"] = value; } }
    public static List<gallerylist> GalleryList { get { return HttpContext.Current.Items["GalleryList"] as List<gallerylist>; } set { HttpContext.Current.Items["GalleryList"] = value; } }

    /// <summary>
    /// Runs the query and reads the columns named by Text and Value. When DefaultSelectedCharcter
    /// is non-empty, an item with that text and Value "0" goes first. Cell values are trimmed and
    /// then HTML-decoded, so " Tom &amp;amp; Jerry " becomes "Tom &amp; Jerry".
    /// </summary>
    public static List<SelectListItem> FillSelectList(string query, string Text, string Value, string DefaultSelectedCharcter = "")
    {
        DataLayer dal = DataLayer.Instance;
        List<SelectListItem> items = new List<SelectListItem>();
        if (DefaultSelectedCharcter != null && DefaultSelectedCharcter != "")
        {
            items.Add(new SelectListItem { Text = DefaultSelectedCharcter, Value = "0" });
        }
        // A null table or one with no rows leaves only the optional default item.
        DataTable dt = dal.SelectDatatable(query);
        if (dt != null && dt.Rows.Count > 0)
        {
            foreach (DataRow row in dt.Rows)
            {
                items.Add(new SelectListItem
                {
                    Text = HttpUtility.HtmlDecode(row[Text].ToString().Trim()),
                    Value = HttpUtility.HtmlDecode(row[Value].ToString().Trim())
                });
            }
        }
        return items;
    }
    /// <summary>
    /// Reads the properties named by Text and Value from each object through reflection, so both
    /// names must be public properties of the runtime type. Values are decoded with
    /// CommonFunc.SecurityFunc.HtmlDecode and are not trimmed.
    /// </summary>
    public static List<SelectListItem> FillSelectList<T>(List<T> Data, string Text, string Value, string DefaultSelectedCharcter = "")
    {
        List<SelectListItem> items = new List<SelectListItem>();
        if (Data != null && Data.Count() > 0)
        {
            foreach (var item in Data)
            {
                items.Add(new SelectListItem
                {
                    Text = CommonFunc.SecurityFunc.HtmlDecode(Convert.ToString(item.GetType().GetProperty(Text).GetValue(item, null))),
                    Value = CommonFunc.SecurityFunc.HtmlDecode(Convert.ToString(item.GetType().GetProperty(Value).GetValue(item, null)))
                });
            }
        }
        return items;
    }
    /// <summary>
    /// Each string becomes both the text and the value, so FillSelectListManual("Yes", "No") gives
    /// two items whose Text equals their Value.
    /// </summary>
    public static List<SelectListItem> FillSelectListManual(params string[] Items)
    {
        List<SelectListItem> items = new List<SelectListItem>();
        foreach (string item in Items)
        {
            items.Add(new SelectListItem
            {
                Text = HttpUtility.HtmlDecode(item.ToString().Trim()),
                Value = HttpUtility.HtmlDecode(item.ToString().Trim())
            });
        }
        return items;
    }
    /// <summary>
    /// Sets Selected on each item in place and returns the same list; items whose value is not
    /// listed are set to false.
    /// </summary>
    public static List<SelectListItem> ChkSelectList_Update(List<SelectListItem> items, string seleted)
    {
        if (items != null && items.Count > 0)
        {
            foreach (SelectListItem item in items)
            {
                // Wrapping both sides in commas makes this a whole-token match. With seleted
                // "12,3", the values "12" and "3" match but "2" does not, because ",2," is not in
                // ",12,3,". Spaces after commas are not trimmed, so "1, 2" does not select "2".
                bool chk = ("," + seleted + ",").Contains("," + item.Value.ToString().Trim() + ",");
                item.Selected = chk;

            }
        }
        return items;
    }
    /// <summary>
    /// Same matching as the overload above, but it reads "Value" and writes "Selected" through
    /// reflection. T must have a Value property and a bool Selected property.
    /// </summary>
    public static List<T> ChkSelectList_Update<T>(List<T> items, string seleted)
    {
        if (items != null && items.Count > 0)
        {
            foreach (T item in items)
            {
                bool chk = ("," + seleted + ",").Contains("," + item.GetType().GetProperty("Value").GetValue(item, null).ToString().Trim() + ",");
                item.GetType().GetProperty("Selected").SetValue(item, chk);
            }
        }
        return items;
    }

    /// <summary>
    /// Each non-null file is checked by ImageValidate against format, width and height. A failing
    /// file is skipped and its message goes to lblmsg, so lblmsg holds the last failure. A passing
    /// file keeps its extension, its base name goes through Alias, and it is saved under filepath.
    /// Its name is added to ImageName followed by a comma.
    /// </summary>
    public static bool UploadMultipleFiles(IEnumerable<HttpPostedFileBase> flFile, string filepath, string format = "", float width = 0, float height = 0)
    {
        bool status = false;
        try
        {
            if (flFile != null)
            {
                ImageName = "";
                foreach (var item in flFile)
                {
                    if (item != null)
                    {
                        string fName = "";
                        CommonFunc.validate vData = CommonFunc.ValidationFunc.ImageValidate(item, format, width, height);
                        if (!vData.isValid)
                        {
                            lblmsg = vData.Message;
                            continue;
                        }
                        string FileName = System.IO.Path.GetFileNameWithoutExtension(item.FileName);
                        FileName = CommonFunc.ReplaceFunc.Alias(FileName);
                        string Extension = System.IO.Path.GetExtension(item.FileName);
                        fName = FileName + Extension;
                        ImageName = ImageName + fName + ",";
                        CommonFunc.UploadFunc.SaveAsOptimised(item, HttpContext.Current.Server.MapPath(filepath + "/" + fName.ToString().Trim()));
                    }
                }
                // Drops the trailing comma, so "a.jpg,b.png," becomes "a.jpg,b.png". If no file
                // was saved, ImageName is empty and Substring(0, -1) throws, which the catch turns
                // into a false result.
                ImageName = ImageName.Substring(0, ImageName.Length - 1);
                status = true;
            }
        }
        catch (Exception)
        {
            status = false;
        }
        return status;
    }

    /// <summary>
    /// Looks in the session value "Language" first, then in the "Language" cookie, whose value is
    /// copied into the session, and otherwise uses "en". The code sets both the thread's culture
    /// and its UI culture, so a code that CultureInfo does not recognise throws here.
    /// </summary>
    public static string getLanguageCode()
    {
        string LanguageCode = "en";
        if (HttpContext.Current.Session["Language"] == null || HttpContext.Current.Session["Language"].ToString().Trim() == "")
        {
            //Read From Cookies

            if (HttpContext.Current.Request.Cookies["Language"] != null && HttpContext.Current.Request.Cookies["Language"].Value.ToString().Trim() != "")
            {
                HttpContext.Current.Session["Language"] = HttpContext.Current.Request.Cookies["Language"].Value.ToString().Trim();
                LanguageCode = HttpContext.Current.Session["Language"].ToString().Trim();
            }
        }
        else
        {
            LanguageCode = HttpContext.Current.Session["Language"].ToString().Trim();
        }
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(LanguageCode);
        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(LanguageCode);

        return LanguageCode;
    }

    public List<SelectListItem> Language { get; set; }
    public string ddlLanguage { get; set; }
    public string ID { get; set; }
    public string hdlang { get; set; }


    /// <summary>
    /// Loads only languages with status=1, using the language name as text and the language code as
    /// value. Values are trimmed, with no HTML decoding and no default item.
    /// </summary>
    public static List<SelectListItem> loadLanguage()
    {
        DataLayer dal = DataLayer.Instance;
        List<SelectListItem> items = new List<SelectListItem>();
        string query = "select Language,LanguageCode from tblLanguage where status=1";
        DataTable dt = dal.SelectDatatable(query);
        if (dt != null && dt.Rows.Count > 0)
        {
            foreach (DataRow row in dt.Rows)
            {
                items.Add(new SelectListItem
                {
                    Text = row["Language"].ToString().Trim(),
                    Value = row["LanguageCode"].ToString().Trim()
                });
            }
        }
        return items;
    }

    /// <summary>
    /// Finds img elements whose src is an inline base64 data URI and saves each one as an image
    /// file. In the returned HTML, the whole data URI is replaced by the siteurl setting followed
    /// by the file's virtual path.
    /// </summary>
    public static string UploadEditorImage(string ContentPart, String Path)
    {

        // The result is built by string replacement on the original text. The src change made
        // later on the parsed node only affects the HtmlAgilityPack document, which is never
        // written back.
        StringBuilder builder = new StringBuilder(ContentPart);
        HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
        document.LoadHtml(ContentPart);
        var imgNodes = document.DocumentNode.SelectNodes("//img");
        if (imgNodes != null)
        {
            int iNo = 0;
            foreach (HtmlAgilityPack.HtmlNode img in imgNodes)
            {
                string imageData = img.Attributes["src"].Value;
                // Sources that are 64 characters or shorter, or that have no "base64," marker,
                // such as plain URLs, are left as they are and do not advance iNo.
                if (imageData.Length > 64 && imageData.Contains("base64,"))
                {
                    // Only the text after the first comma is base64-decoded; the "data:...;base64"
                    // prefix before it is dropped.
                    String[] strData = imageData.Split(',');
                    using (var stream = new System.IO.MemoryStream(Convert.FromBase64String(strData[1])))
                    {
                        using (var bitmap = new System.Drawing.Bitmap(stream))
                        {
                            // The name is Path, the running index and a millisecond timestamp,
                            // then ".jpg". For Path "upload/" the second image gets "upload/1"
                            // followed by the 17-digit timestamp. The index keeps two images saved
                            // in the same millisecond apart.
                            var virtualPath = Path + iNo.ToString().Trim() + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".jpg";
                            var filePath = HttpContext.Current.Server.MapPath("/" + virtualPath);
                            bitmap.Save(filePath);

                            img.Attributes["src"].Value = virtualPath;
                            builder.Replace(imageData, System.Configuration.ConfigurationManager.AppSettings["siteurl"].ToString() + virtualPath);
                        }
                    }
                    iNo++;
                }
            }
        }
        return builder.ToString();
    }
    /// <summary>
    /// Saves the title, alt text, language and display order for one gallery ID through
    /// proc_tblGallery_T, HTML-encoding the text first. Returns 1 when the procedure yields a
    /// non-null table, otherwise 0.
    /// </summary>
    public static int updateGallery(int id, string title, string alt, int displayorder, string language)
    {
        DataLayer dal = DataLayer.Instance;
        int n = 0;
        SqlParameter[] pm1 ={
                                    new SqlParameter("@GalleryID", id),
                                    new SqlParameter("@ImageTitle",HttpUtility.HtmlEncode(title)),
                                    new SqlParameter("@ImageAltTag",HttpUtility.HtmlEncode(alt)),
                                    new SqlParameter("@Language",HttpUtility.HtmlEncode(language)),
                                    new SqlParameter("@DisplayOrder",displayorder)
                                };
        DataTable dta1 = dal.ExecuteStoreProcedure("proc_tblGallery_T", pm1);
        if (dta1 != null)
        {
            n = 1;
        }
        return n;
    }
    /// <summary>
    /// sid is parsed as an int; a value of 0 or less returns "Error, Invalid", and non-numeric text
    /// throws FormatException. The first loop validates every non-empty file and builds its name.
    /// The second loop saves each file and inserts its row.
    /// </summary>
    public static string UploadData(HttpFileCollectionBase flGallerys, string sid, string language, string GalleryType)
    {
        DataLayer dal = DataLayer.Instance;
        string output = "Error, Invalid";
        string gid = "";
        if (int.Parse(sid) > 0)
        {
            string ImageNames = "";
            if (flGallerys != null)
            {
                // Gallery Upload
                for (int i = 0; i < flGallerys.Count; i++)
                {
                    var file = flGallerys[i];
                    if (file != null && file.ContentLength > 0)
                    {
                        string fName = "";
                        // Because files are only saved in the second loop, the first invalid file
                        // makes the method return that validation message before anything is
                        // written.
                        CommonFunc.validate vData = CommonFunc.ValidationFunc.ImageValidate(file, ".png, .jpg, .jpeg, .gif", 800, 720);
                        if (!vData.isValid)
                        {
                            return vData.Message;
                        }
                        fName = CommonFunc.UploadFunc.CustomFileName(file, "");
                        ImageNames = ImageNames + fName + ",";
                    }
                }
                if (ImageNames.Length > 0)
                {
                    ImageNames = ImageNames.Substring(0, ImageNames.Length - 1);
                }
                // n counts only non-empty files, in the same order as the first loop, so
                // arSmall[n] is the name built for that same file.
                string[] arSmall = ImageNames.Split(',');
                int n = 0;
                for (int i = 0; i < flGallerys.Count; i++)
                {
                    var file = flGallerys[i];
                    if (file != null && file.ContentLength > 0)
                    {
                        string fullname = arSmall[n];
                        // Splits at the last dot and derives three names. For "sunset-12.jpg" they
                        // are "sunset-12-free.jpg" for the original upload and "sunset-12-240.jpg"
                        // and "sunset-12-440.jpg" for the resized copies.
                        int LDot = fullname.LastIndexOf(".");
                        string FileName = fullname.Substring(0, fullname.LastIndexOf("."));
                        string Extension = fullname.Substring(LDot, fullname.Length - LDot);
                        string fnameFree = FileName + "-free" + Extension;
                        string fnameSmall = FileName + "-240" + Extension;
                        string fnameLarge = FileName + "-440" + Extension;
                        file.SaveAs(HttpContext.Current.Server.MapPath("/" + System.Configuration.ConfigurationManager.AppSettings["Galleryimage"].ToString().Trim() + fnameFree.ToString().Trim()));
                        SqlParameter[] pm = { 
                                           new SqlParameter("@ID", int.Parse(sid)),
                                           new SqlParameter("@Small",HttpUtility.HtmlEncode(fnameSmall)),
                                           new SqlParameter("@Large", HttpUtility.HtmlEncode(fnameLarge)),
                                           new SqlParameter("@FreeSize", HttpUtility.HtmlEncode(fnameFree)),
                                           new SqlParameter("@nid", System.Data.DbType.Int32),
                                           new SqlParameter("@Template",HttpUtility.HtmlEncode(GalleryType)),
                                       };
                        // @nid is read back after the procedure runs, and each returned ID is
                        // added to gid, for example "41,42,".
                        pm[4].Direction = ParameterDirection.Output;
                        DataTable dta = dal.ExecuteStoreProcedure("Proc_tblGallery", pm);
                        gid = gid + pm[4].Value.ToString() + ",";

                        // The 240x200 and 440x400 copies are cropped from the saved free-size
                        // file, and only when the procedure returned a table.
                        if (dta != null)
                        {
                            String serverFolderPath = HttpContext.Current.Server.MapPath("/" + System.Configuration.ConfigurationManager.AppSettings["Galleryimage"].ToString().Trim());
                            CommonFunc.UploadFunc.resizeImageCrop(serverFolderPath, serverFolderPath, fnameSmall, fnameFree, 240, 200);
                            CommonFunc.UploadFunc.resizeImageCrop(serverFolderPath, serverFolderPath, fnameLarge, fnameFree, 440, 400);
                        }
                        n++;
                    }
                }
                //File Upload End
                if (gid.Length == 0)
                {
                    return output;
                }
                output = "success";
                gid = gid.Substring(0, gid.Length - 1);

                //Load Gallery List
                string safeGalleryType = (GalleryType ?? "").Replace("'", "''");
                string safeLanguage = (language ?? "").Replace("'", "''");
                // Loads only the galleries just inserted for this page and template. Each
                // gallery's translation in the requested language is used when one exists,
                // otherwise the 'en' translation. Galleries with no translation row come back
                // through the left join with a null Language.
                string sqlGallery = string.Format(@"select t1.*,isnull(t2.ID,0) as ID_T,t2.GAlleryID,t2.ImageAltTag,t2.ImageTitle,t2.Language,t2.createdate as createddate,t2.updatedate as updateddate from tblGallery t1 left outer join tblGallery_T t2 on (t1.ID=t2.GalleryID) where t1.PageID={0}  and 
                    (t2.Language = (select IIF(EXISTS(SELECT 1 FROM tblGallery_T where GalleryID = t1.ID and language = '{2}'), '{2}', 'en'))  or t2.Language is null) and  t1.Template='{1}' and t1.ID in ({3})", sid, safeGalleryType, safeLanguage, gid);
                DataTable dtGalleryImage = dal.SelectDatatable(sqlGallery);
                // Stores the rows in GalleryList for the caller to read later in the request. ID_T
                // is 0 when no translation row matched, and ImageName comes from the SmallImage
                // column.
                GalleryList = dtGalleryImage.AsEnumerable().Select(row => new gallerylist
                {
                    ID = Convert.ToString(row.Field<int>("ID")),
                    ID_T = Convert.ToString(row.Field<int>("ID_T")),
                    ImageName = row.Field<string>("SmallImage"),
                    DisplayOrder = row.Field<int>("DisplayOrder"),
                    AltTag = row.Field<string>("ImageAltTag"),
                    Title = row.Field<string>("ImageTitle"),
                    EncryptdID = CommonFunc.SecurityFunc.Encrypt(Convert.ToString(row.Field<int>("ID")), true)
                }).ToList();
            }
        }
        return output;
    }
}

/// <summary>
/// One gallery image as shown to the page. IDs are kept as strings, and EncryptdID is the result of
/// CommonFunc.SecurityFunc.Encrypt on ID.
/// </summary>
public class gallerylist
{
    public string ID { get; set; }
    public string ID_T { get; set; }
    public string ImageName { get; set; }
    public string AltTag { get; set; }
    public string Title { get; set; }
    public int DisplayOrder { get; set; }
    public string EncryptdID { get; set; }

}
