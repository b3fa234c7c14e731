/*
 * Validates form input against data-annotation attributes, checks posted images against format,
 * size, ratio and file-name rules, and checks password complexity. Each static check builds a
 * validate result, sets isValid to false and a message on failure, and returns it to the caller.
 * ValidateModelData reads each property's attributes by reflection, converts the value to a
 * string, and collects an HTML list item for every failed rule; its StringLength rule delegates to
 * lengthValidate. The image checks share one sequence: extension test via UploadFunc, optional
 * dimension test on a decoded System.Drawing image, then a file-name character test, returning at
 * the first failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Text;
using System.IO;

namespace CommonFunc
{
    /// <summary>
    /// Instance members read metadata or run the framework validator; the static members hold the
    /// rule checks and need no instance.
    /// </summary>
    public class ValidationFunc
    {
        /// <summary>
        /// Finds the model property a view is rendering by looking up the metadata's PropertyName
        /// on its ContainerType, so both must be set.
        /// </summary>
        public PropertyInfo GetPropertyInfo(ViewDataDictionary viewData)
        {
            ModelMetadata metadata = viewData.ModelMetadata;
            PropertyInfo property = metadata.ContainerType.GetProperty(metadata.PropertyName);
            return property;
        }
        /// <summary>
        /// Flattens the attributes of all public properties of T into one array in property order,
        /// without inherited attributes; which property an attribute came from is not kept.
        /// </summary>
        public object[] CollectAllAttributes<T>()
        {
            List<object> whole = new List<object>();
            foreach (var prop in typeof(T).GetProperties())
            {
                whole.AddRange(prop.GetCustomAttributes(false));
            }
            return whole.ToArray();
        }
        /// <summary>
        /// Model's runtime type must have every property name of T, because values are read by name
        /// from Model's own type. Parameters, when given, limits the check to those names, compared
        /// with Equals so case must match; with none, every public property of T is checked.
        /// Properties without attributes are skipped, so type and special-character checks only
        /// reach annotated ones.
        /// </summary>
        public static validate ValidateModelData<T>(object Model, params object[] Parameters)
        {
            validate V = new validate();
            bool valid = true;
            string errMsgAll = "";
            foreach (var prop in typeof(T).GetProperties())
            {
                var attributes = prop.GetCustomAttributes(false);
                var name = prop.Name;
                string errMsg = "";
                if (Parameters.Length == 0 || Parameters.Contains(name))
                {
                    var modelType = prop.PropertyType.Name.ToString().Trim();
                    if ((attributes == null || attributes.Length == 0))
                    {
                        continue; //No attributes for this property
                    }
                    else
                    {
                        // AllowHtml is looked for first so the special-character rule below can
                        // choose the text-area check for the whole property, whatever position the
                        // attribute holds.
                        bool isAllowHTML = false;
                        foreach (Attribute attr in attributes)
                        {
                            if (attr is AllowHtmlAttribute)
                            {
                                isAllowHTML = true;
                            }
                        }
                        foreach (Attribute attr in attributes)
                        {
                            // Convert.ToString turns a null property value into an empty string,
                            // so the empty tests below see "" rather than null; the value is read
                            // again on every attribute pass.
                            var value = Convert.ToString(Model.GetType().GetProperty(name).GetValue(Model, null));

                            // Posted-file properties are checked only when their converted value
                            // is non-empty; properties of every other type are checked
                            // unconditionally.
                            if ((modelType.ToLower() == "httppostedfilebase" && value != null && value != "") || modelType.ToLower() != "httppostedfilebase")
                            {
                                // The ErrorMessage is read by reflection when the attribute has
                                // such a property, so one lookup serves every attribute type;
                                // otherwise it is empty.
                                string errorMsg = attr.GetType().GetProperty("ErrorMessage") != null
                                            ? Convert.ToString(attr.GetType().GetProperty("ErrorMessage").GetValue(attr, null))
                                            : "";

                                // These type checks sit inside the attribute loop and run once per
                                // attribute: an Int32 value rejected by CheckFunc.IsNumeric on a
                                // property with two attributes adds the not-numeric item twice.
                                if (modelType.ToLower() == "int32")
                                {
                                    if (!CheckFunc.IsNumeric(value))
                                    {
                                        errMsg += "<li>" + name + ": is not numeric</li>";
                                        valid = false;
                                    }
                                }
                                if (modelType.ToLower() == "double" || modelType.ToLower() == "single")
                                {
                                    if (!CheckFunc.IsDouble(value))
                                    {
                                        errMsg += "<li>" + name + ": is not decimal or integer</li>";
                                        valid = false;
                                    }
                                }

                                // Required also treats non-positive numbers as missing: an Int32
                                // value "0" is not empty, but Convert.ToInt32 gives 0, so the item
                                // is added once.
                                if (attr is RequiredAttribute)
                                {
                                    if (value == null || value == "")
                                    {
                                        errMsg += "<li>" + name + ": " + errorMsg + "</li>";
                                        valid = false;
                                    }
                                    if (modelType.ToLower() == "int32")
                                    {
                                        if (Convert.ToInt32(value) <= 0)
                                        {
                                            errMsg += "<li>" + name + ": " + errorMsg + "</li>";
                                            valid = false;
                                        }
                                    }
                                    // Only Double properties get the zero test here; Single values
                                    // skip it.
                                    if (modelType.ToLower() == "double")
                                    {
                                        if (Convert.ToDouble(value) <= 0)
                                        {
                                            errMsg += "<li>" + name + ": " + errorMsg + "</li>";
                                            valid = false;
                                        }
                                    }
                                }

                                //Special Character Check, once for each property
                                if (isAllowHTML && attr == attributes[0])
                                {
                                    if (!SpecialCharacterFunc.TextAreaString(HttpUtility.HtmlDecode(value)))
                                    {
                                        errMsg += "<li>" + name + ": Special Character not Allowed</li>";
                                        valid = false;
                                    }
                                }
                                else
                                {
                                    if (!isAllowHTML && attr == attributes[0])
                                    {
                                        // The checker is chosen by case-insensitive substring of
                                        // the property name: title or heading uses Title, alias
                                        // uses Alias, anything else TextBoxString. PageHeading,
                                        // for example, goes to Title.
                                        if (name.ToLower().Contains("title") || name.ToLower().Contains("heading"))
                                        {
                                            if (!SpecialCharacterFunc.Title(value))
                                            {
                                                errMsg += "<li>" + name + ": Special Character not Allowed</li>";
                                                valid = false;
                                            }
                                        }
                                        else if (name.ToLower().Contains("alias"))
                                        {
                                            if (!SpecialCharacterFunc.Alias(value))
                                            {
                                                errMsg += "<li>" + name + ": Special Character not Allowed</li>";
                                                valid = false;
                                            }
                                        }
                                        else
                                        {
                                            if (!SpecialCharacterFunc.TextBoxString(value))
                                            {
                                                errMsg += "<li>" + name + ": Special Character not Allowed</li>";
                                                valid = false;
                                            }
                                        }
                                    }
                                }
                                // Bounds are compared as doubles and are inclusive: with Range(1,
                                // 10), "10" passes and "0" fails; a value CheckFunc.IsDouble
                                // rejects fails before any conversion.
                                if (attr is RangeAttribute)
                                {
                                    if (!CheckFunc.IsDouble(value) || Convert.ToDouble(value) < Convert.ToDouble((attr as RangeAttribute).Minimum) || Convert.ToDouble(value) > Convert.ToDouble((attr as RangeAttribute).Maximum))
                                    {
                                        errMsg += "<li>" + name + " Min Range should be " + (attr as RangeAttribute).Minimum + " and Max Range should be " + (attr as RangeAttribute).Maximum + "</li>";
                                        valid = false;
                                    }
                                }
                                // Lengths count characters of the converted string: MinLength(3)
                                // rejects "ab".
                                if (attr is MinLengthAttribute)
                                {
                                    if ((attr as MinLengthAttribute).Length > value.Length)
                                    {
                                        errMsg += "<li>" + name + " minLength should be " + (attr as MinLengthAttribute).Length + "</li>";
                                        valid = false;
                                    }
                                }
                                // MaxLength(5) rejects "abcdef" and accepts "abcde".
                                if (attr is MaxLengthAttribute)
                                {
                                    if ((attr as MaxLengthAttribute).Length < value.Length)
                                    {
                                        errMsg += "<li>" + name + " maxLength max length " + (attr as MaxLengthAttribute).Length + "</li>";
                                        valid = false;
                                    }
                                }
                                // Email format is decided by CheckFunc.IsEmail, not by the
                                // attribute's own IsValid.
                                if (attr is EmailAddressAttribute)
                                {
                                    if (!CheckFunc.IsEmail(value))
                                    {
                                        errMsg += "<li>" + name + ": " + errorMsg + "</li>";
                                        valid = false;
                                    }
                                }
                                if (attr is RegularExpressionAttribute)
                                {
                                    var pattern = Convert.ToString((attr as RegularExpressionAttribute).Pattern);
                                    // Regex.Match succeeds on a match anywhere in the value and
                                    // ignores case, so an unanchored pattern such as [0-9]+
                                    // accepts "ab1".
                                    var match = Regex.Match(value, pattern ?? "", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                                    if (!match.Success)
                                    {
                                        errMsg += "<li>" + name + ": " + errorMsg + "</li>";
                                        valid = false;
                                    }
                                }
                                if (attr is StringLengthAttribute)
                                {
                                    // StringLength limits go through lengthValidate, where a zero
                                    // bound is not applied.
                                    var validLength = lengthValidate(value, (attr as StringLengthAttribute).MinimumLength, (attr as StringLengthAttribute).MaximumLength);
                                    if (!validLength)
                                    {
                                        errMsg += "<li>" + name + ": " + errorMsg + "</li>";
                                        valid = false;
                                    }
                                }
                            }
                        }
                    }
                }
                // A property's items join the overall message only after all its attributes are
                // processed; valid stays false once any rule has failed.
                if (errMsg.Length > 0)
                    errMsgAll += errMsg;
            }
            V.isValid = valid;
            V.Message = errMsgAll;
            return V;
        }


        /// <summary>
        /// A zero bound is not applied: (3, 5) rejects "ab" and "abcdef", (0, 5) rejects only
        /// lengths above 5, (3, 0) only lengths below 3, and (0, 0) accepts anything. A negative
        /// bound matches none of the branches, so the result stays true. values must not be null.
        /// </summary>
        public static bool lengthValidate(string values, int minLength, int maxLength)
        {
            bool Result = true;
            if (minLength > 0 && maxLength > 0)
            {
                if (values.Length < minLength || values.Length > maxLength)
                {
                    Result = false;
                }
            }

            if (minLength == 0 && maxLength > 0)
            {
                if (values.Length > maxLength)
                {
                    Result = false;
                }
            }

            if (minLength > 0 && maxLength == 0)
            {
                if (values.Length < minLength)
                {
                    Result = false;
                }
            }
            return Result;
        }
        public string DefaultValidation(object k)
        {
            ValidationContext context = new ValidationContext(k, null, null);
            List<ValidationResult> results = new List<ValidationResult>();


            // The three-argument overload validates only Required attributes among property
            // attributes, not Range, length or pattern rules.
            bool valid = Validator.TryValidateObject(k, context, results);


            // Error messages are joined with no separator; a valid object yields an empty string.
            var sb = new StringBuilder();
            if (!valid)
            {
                foreach (ValidationResult result in results)
                {
                    sb.Append(result.ErrorMessage);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// A null or zero-length file fails with "No image selected"; otherwise the extension must
        /// be accepted by UploadFunc.CheckUploadFileExt for format, which defaults to .png, .jpg,
        /// .jpeg and .gif when left empty.
        /// </summary>
        public static validate ImageValidate(HttpPostedFileBase fileMainImage, string format = "", float width = 0, float height = 0)
        {
            validate V = new validate();
            format = format == "" ? ".png, .jpg, .jpeg, .gif" : format;
            if (fileMainImage != null && fileMainImage.ContentLength > 0)
            {
                var imagename = "";
                if (UploadFunc.CheckUploadFileExt(fileMainImage, format) != "success")
                {
                    V.Message = "Images - Invalid file format ! (Allowed | " + format + " |)";
                    V.isValid = false;
                    return V;
                }

                // Dimensions are tested only when width or height is non-zero, and then exactly
                // one is compared: width when height is 0, height when width is 0. With both
                // non-zero the image is decoded but neither branch applies.
                if (!(width == 0 && height == 0))
                {
                    // The image is decoded from the upload stream only to read its size and is
                    // disposed at once.
                    System.Drawing.Image imagetowork = System.Drawing.Image.FromStream(fileMainImage.InputStream);
                    float imgwidth = imagetowork.PhysicalDimension.Width;
                    float imgheight = imagetowork.PhysicalDimension.Height;
                    imagetowork.Dispose();

                    if (width != 0 && height == 0)
                    {
                        if (imgwidth != width)
                        {
                            V.Message = "Invalid width ! (Allowed | width " + width + ")";
                            V.isValid = false;
                            return V;
                        }
                    }
                    if (width == 0 && height != 0)
                    {
                        if (imgheight != height)
                        {
                            V.Message = "Invalid height ! (Allowed | height " + height + ")";
                            V.isValid = false;
                            return V;
                        }
                    }
                }

                // The name without extension must pass SpecialCharFileNameString; on success V is
                // returned as constructed, with no message set.
                imagename = Path.GetFileNameWithoutExtension(fileMainImage.FileName);
                if (!SpecialCharacterFunc.SpecialCharFileNameString(imagename))
                {
                    V.Message = "Image name has some invalid char. This name will use for alt, Title tags.";
                    V.isValid = false;
                    return V;
                }
            }
            else
            {
                V.Message = "No image selected";
                V.isValid = false;
                return V;
            }
            return V;
        }

        /// <summary>
        /// Same sequence as ImageValidate, but the aspect ratio must equal width / height exactly
        /// as floats: 800 by 600 against 4 and 3 gives 800f/600f and 4f/3f, which round to the same
        /// float and pass, while 801 by 600 fails.
        /// </summary>
        public static validate ImageValidateRatio(HttpPostedFileBase fileMainImage, float width, float height, string format = "")
        {
            validate V = new validate();
            format = format == "" ? ".png, .jpg, .jpeg, .gif" : format;
            if (fileMainImage != null && fileMainImage.ContentLength > 0)
            {
                var imagename = "";
                if (UploadFunc.CheckUploadFileExt(fileMainImage, format) != "success")
                {
                    V.Message = "Images - Invalid file format ! (Allowed | " + format + " |)";
                    V.isValid = false;
                    return V;
                }

                if (!(width == 0 && height == 0))
                {
                    System.Drawing.Image imagetowork = System.Drawing.Image.FromStream(fileMainImage.InputStream);
                    float imgwidth = imagetowork.PhysicalDimension.Width;
                    float imgheight = imagetowork.PhysicalDimension.Height;
                    imagetowork.Dispose();

                    if ((imgwidth / imgheight) != (width / height))
                    {
                        V.Message = "Invalid image ration ! (Allowed | " + width + " * " + height + " (" + (width / height) + ") )";
                        V.isValid = false;
                        return V;
                    }
                }

                imagename = Path.GetFileNameWithoutExtension(fileMainImage.FileName);
                if (!SpecialCharacterFunc.SpecialCharFileNameString(imagename))
                {
                    V.Message = "Image name has some invalid char. This name will use for alt, Title tags.";
                    V.isValid = false;
                    return V;
                }
            }
            else
            {
                V.Message = "No image selected";
                V.isValid = false;
                return V;
            }
            return V;
        }
        /// <summary>
        /// width and height are ints here, so width is cast to float before the ratio division. The
        /// size test fails only when the image is smaller on both sides: with a minimum of 800 by
        /// 600, a 700 by 700 image passes it and then fails the ratio test.
        /// </summary>
        public static validate ImageValidateRatioMinSize(HttpPostedFileBase fileMainImage, string format = "", int width = 0, int height = 0)
        {
            validate V = new validate();
            format = format == "" ? ".png, .jpg, .jpeg, .gif" : format;
            if (fileMainImage != null && fileMainImage.ContentLength > 0)
            {
                var imagename = "";
                if (UploadFunc.CheckUploadFileExt(fileMainImage, format) != "success")
                {
                    V.Message = "Images - Invalid file format ! (Allowed | " + format + " |)";
                    V.isValid = false;
                    return V;
                }

                if (!(width == 0 && height == 0))
                {
                    System.Drawing.Image imagetowork = System.Drawing.Image.FromStream(fileMainImage.InputStream);
                    float imgwidth = imagetowork.PhysicalDimension.Width;
                    float imgheight = imagetowork.PhysicalDimension.Height;
                    imagetowork.Dispose();

                    if (imgwidth < width && imgheight < height)
                    {
                        V.Message = "Invalid Size ! (Allowed Min Size | " + width + " * " + height + ")";
                        V.isValid = false;
                        return V;
                    }

                    if ((imgwidth / imgheight) != ((float)width / height))
                    {
                        V.Message = "Invalid image ration ! (Allowed | " + width + " * " + height + " (" + (width / height) + ") )";
                        V.isValid = false;
                        return V;
                    }
                }

                imagename = Path.GetFileNameWithoutExtension(fileMainImage.FileName);
                if (!SpecialCharacterFunc.SpecialCharFileNameString(imagename))
                {
                    V.Message = "Image name has some invalid char. This name will use for alt, Title tags.";
                    V.isValid = false;
                    return V;
                }
            }
            else
            {
                V.Message = "No image selected";
                V.isValid = false;
                return V;
            }
            return V;
        }
        /// <summary>
        /// Applies ImageValidate's per-file rules to each file in the collection. Unlike the
        /// single-file checks, a null or empty collection returns V with no message and no isValid
        /// set, and zero-length files are not rejected before the extension check.
        /// </summary>
        public static validate MultiImageValidate(HttpFileCollectionBase fileMainImage, string format = "", int maximage = 0, float width = 0, float height = 0)
        {
            validate V = new validate();
            format = format == "" ? ".png, .jpg, .jpeg, .gif" : format;
            if (fileMainImage != null && fileMainImage.Count > 0)
            {
                // A positive maximage caps the file count: with 3 and four files the call fails
                // before any file is read; 0 means no cap.
                if (maximage > 0)
                {
                    if (fileMainImage.Count > maximage)
                    {
                        V.Message = "Images - Max " + maximage + " images are allowed!";
                        V.isValid = false;
                        return V;
                    }
                }

                // Files are checked in collection order and the method returns at the first
                // failure, so only that file's problem is reported.
                for (int i = 0; i < fileMainImage.Count; i++)
                {
                    HttpPostedFileBase FileBase = fileMainImage[i];
                    if (UploadFunc.CheckUploadFileExt(FileBase, format) != "success")
                    {
                        V.Message = "Images - Invalid file format ! (Allowed | " + format + " |)";
                        V.isValid = false;
                        return V;
                    }

                    if (!(width == 0 && height == 0))
                    {
                        System.Drawing.Image imagetowork = System.Drawing.Image.FromStream(FileBase.InputStream);
                        float imgwidth = imagetowork.PhysicalDimension.Width;
                        float imgheight = imagetowork.PhysicalDimension.Height;
                        imagetowork.Dispose();

                        if (width != 0 && height == 0)
                        {
                            if (imgwidth != width)
                            {
                                V.Message = "Invalid width ! (Allowed | width " + width + ")";
                                V.isValid = false;
                                return V;
                            }
                        }
                        if (width == 0 && height != 0)
                        {
                            if (imgheight != height)
                            {
                                V.Message = "Invalid height ! (Allowed | height " + height + ")";
                                V.isValid = false;
                                return V;
                            }
                        }
                    }

                    var imagename = Path.GetFileNameWithoutExtension(FileBase.FileName);
                    if (!SpecialCharacterFunc.SpecialCharFileNameString(imagename))
                    {
                        V.Message = "Image name has some invalid char. This name will use for alt, Title tags.";
                        V.isValid = false;
                        return V;
                    }
                }
            }
            return V;
        }

        /// <summary>
        /// Per-file form of the min-size and ratio checks; width and height are floats, so the
        /// ratio needs no cast.
        /// </summary>
        public static validate MultiImageValidateRatioMinSize(HttpFileCollectionBase fileMainImage, string format = "", int maximage = 0, float width = 0, float height = 0)
        {
            validate V = new validate();
            format = format == "" ? ".png, .jpg, .jpeg, .gif" : format;
            if (fileMainImage != null && fileMainImage.Count > 0)
            {
                if (maximage > 0)
                {
                    if (fileMainImage.Count > maximage)
                    {
                        V.Message = "Images - Max " + maximage + " images are allowed!";
                        V.isValid = false;
                        return V;
                    }
                }

                for (int i = 0; i < fileMainImage.Count; i++)
                {
                    HttpPostedFileBase FileBase = fileMainImage[i];
                    if (UploadFunc.CheckUploadFileExt(FileBase, format) != "success")
                    {
                        V.Message = "Images - Invalid file format ! (Allowed | " + format + " |)";
                        V.isValid = false;
                        return V;
                    }

                    if (!(width == 0 && height == 0))
                    {
                        System.Drawing.Image imagetowork = System.Drawing.Image.FromStream(FileBase.InputStream);
                        float imgwidth = imagetowork.PhysicalDimension.Width;
                        float imgheight = imagetowork.PhysicalDimension.Height;
                        imagetowork.Dispose();

                        if (imgwidth < width && imgheight < height)
                        {
                            V.Message = "Invalid Size ! (Allowed Min Size | " + width + " * " + height + ")";
                            V.isValid = false;
                            return V;
                        }

                        if ((imgwidth / imgheight) != (width / height))
                        {
                            V.Message = "Invalid image ration ! (Allowed | " + width + " * " + height + " (" + (width / height) + ") )";
                            V.isValid = false;
                            return V;
                        }
                    }

                    var imagename = Path.GetFileNameWithoutExtension(FileBase.FileName);
                    if (!SpecialCharacterFunc.SpecialCharFileNameString(imagename))
                    {
                        V.Message = "Image name has some invalid char. This name will use for alt, Title tags.";
                        V.isValid = false;
                        return V;
                    }
                }
            }
            return V;
        }


        /// <summary>
        /// Each enabled rule that fails sets valid to false; the case, digit and special-character
        /// rules also add a phrase to the message, while the length and patternsToEscape rules add
        /// none. password must not be null.
        /// </summary>
        public static validate PasswordComplexity(string password, int Length, string patternsToEscape = "", bool caseSensitivty = true, bool numericDigits = true, bool SpecialCharacter = true)
        {
            validate V = new validate();
            bool valid = true;

            string extraMessage = "";

            if (!(password.Length >= Length))
            {
                valid = false;
            }

            if (caseSensitivty)
            {
                // Match returns an unsuccessful match of length 0 when nothing is found, so Length
                // > 0 means at least one character of the class occurs.
                if (!(Regex.Match(password, @"[A-Z]").Length > 0))
                {
                    valid = false;
                    extraMessage += " , one upper case";
                }

                if (!(Regex.Match(password, @"[a-z]").Length > 0))
                {
                    valid = false;
                    extraMessage += " , one lower case";
                }
            }

            if (numericDigits)
            {
                if (!(Regex.Match(password, @"[0-9]").Length > 0))
                {
                    valid = false;
                    extraMessage += " , one numeric";
                }
            }

            if (SpecialCharacter)
            {
                // Only the six characters ! @ # $ & * count as special here.
                if (!(Regex.Match(password, @"[!@#$&*]").Length > 0))
                {
                    valid = false;
                    extraMessage += " , one special character";
                }
            }

            // When set, patternsToEscape must produce a non-empty match; a null value passes the
            // != "" test and becomes the empty pattern, whose zero-length match counts as a
            // failure.
            if (patternsToEscape != "")
            {
                if (!(Regex.Match(password, patternsToEscape ?? "").Length > 0))
                {
                    valid = false;
                }
            }

            V.isValid = valid;
            // The message is built whether or not the password is valid. Substring drops the
            // leading space: missing upper case and a digit with Length 8 gives "Password must has
            // 8 character length and must has atleast , one upper case , one numeric".
            string wrong = extraMessage != "" ? "and must has atleast " + extraMessage.Substring(1, extraMessage.Length - 1) : "";
            V.Message = "Password must has " + Length + " character length " + wrong;
            return V;
        }
    }
}
