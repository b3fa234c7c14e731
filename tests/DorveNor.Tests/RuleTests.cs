/*
 * xUnit tests pin down the expected behaviour of the CommonFunc helpers. They cover
 * attribute-driven model validation and its HTML list message, character filters, string and
 * number helpers, query and URL checks, and file upload validators fed by small in-memory file
 * stubs. A second class writes to and reads from a live database through SqlHelp and DataLayer.
 * Those tests need a reachable database holding tblPosition, tblMasterRole and the named stored
 * procedures. Rows are tagged with fresh GUID text so rows from earlier runs stay out of each
 * query.
 */
using System.ComponentModel.DataAnnotations;
using System.Data;
using CommonFunc;
using Xunit;

namespace DorveNor.Tests
{
    public class RuleTests
    {
        /// <summary>
        /// Fixture model: each attribute carries its own error text so a test can find the exact
        /// list item it produced, and Free has no attribute at all.
        /// </summary>
        class Form
        {
            [Required(ErrorMessage = "Enter name")]
            public string Name { get; set; }
            [EmailAddress(ErrorMessage = "Bad e-mail")]
            public string Mail { get; set; }
            [StringLength(5, MinimumLength = 2, ErrorMessage = "2 to 5")]
            public string Code { get; set; }
            [StringLength(50)]
            public string PageTitle { get; set; }
            public string Free { get; set; }
        }

        /// <summary>
        /// Builds and validates a Form in one call. Free defaults to "&lt;b&gt;", so the passing
        /// case below also expects a property without validation attributes to be left out of the
        /// special character check.
        /// </summary>
        static validate Check(string name, string mail, string code, string title = "", string free = "<b>")
        {
            return ValidationFunc.ValidateModelData<Form>(new Form { Name = name, Mail = mail, Code = code, PageTitle = title, Free = free });
        }

        [Fact]
        public void ValidateModelData_passes_good_data_and_reports_each_broken_rule()
        {
            // Apostrophe, colon, comma and '#' are all expected to count as ordinary characters
            // here.
            validate ok = Check("Ola O'Brien", "ola@example.com", "C#", "Senior developer: C#, SQL");
            Assert.True(ok.isValid, ok.Message);
            // A valid model is expected to carry an empty message, not null.
            Assert.Equal("", ok.Message);

            // Three rules break at once, and each is expected as its own "<li>Property:
            // message</li>" item in the one message.
            validate bad = Check("", "not-an-email", "toolong");
            Assert.False(bad.isValid);
            Assert.Contains("<li>Name: Enter name</li>", bad.Message);
            Assert.Contains("<li>Mail: Bad e-mail</li>", bad.Message);
            Assert.Contains("<li>Code: 2 to 5</li>", bad.Message);

            // One character is below the minimum length of 2, so the same rule fires from the
            // short side.
            Assert.Contains("Code: 2 to 5", Check("Ola", "ola@example.com", "C").Message);
        }

        [Fact]
        public void ValidateModelData_refuses_special_characters_in_text_and_titles()
        {
            // The tag in Name is reported with a fixed message, separate from Name's own Required
            // text.
            Assert.Contains("<li>Name: Special Character not Allowed</li>", Check("<script>", "ola@example.com", "ab").Message);
            // PageTitle has only StringLength, yet braces are still expected to be refused.
            Assert.Contains("<li>PageTitle: Special Character not Allowed</li>", Check("Ola", "ola@example.com", "ab", "Title {x}").Message);
        }

        [Fact]
        public void SpecialCharacterFunc_lets_ordinary_text_through()
        {
            // Plus, at sign, dash, colon, parentheses and '#' must all pass the text box filter.
            foreach (string text in new[] { "Ola Nordmann", "ola.nordmann+cv@example.com", "+47 900 00 000", "2026-12-20T10:00", "C#, SQL Server", "5 years (senior)" })
            {
                Assert.True(SpecialCharacterFunc.TextBoxString(text), text);
            }
            Assert.False(SpecialCharacterFunc.TextBoxString("a<b"));
            // Text areas accept simple markup but are expected to refuse a tag that carries an
            // event attribute.
            Assert.True(SpecialCharacterFunc.TextAreaString("<p>Good <b>fit</b></p>"));
            Assert.False(SpecialCharacterFunc.TextAreaString("<img src=x onerror=alert(1)>"));
            // Alias is expected to accept letters, digits and dashes but not a space.
            Assert.True(SpecialCharacterFunc.Alias("senior-developer-2"));
            Assert.False(SpecialCharacterFunc.Alias("senior developer"));
        }

        /// <summary>
        /// Years is an int, so Required can only fail on its value; the test expects 0 to count as
        /// missing. Range is placed on string properties.
        /// </summary>
        class Scores
        {
            [Required(ErrorMessage = "Enter years")]
            public int Years { get; set; }
            [Range(1, 10)]
            public string Level { get; set; }
            [Range(0.5, 9.5)]
            public string Weight { get; set; }
        }

        [Fact]
        public void ValidateModelData_checks_int_properties_and_ranges()
        {
            validate bad = ValidationFunc.ValidateModelData<Scores>(new Scores { Years = 0, Level = "", Weight = "2.5" });
            Assert.False(bad.isValid);
            Assert.Contains("<li>Years: Enter years</li>", bad.Message);
            // An empty Level is expected to produce a message built from the Range bounds rather
            // than a custom text.
            Assert.Contains("<li>Level Min Range should be 1 and Max Range should be 10</li>", bad.Message);
            // "2.5" lies inside 0.5 to 9.5, so Weight must not appear in the message at all.
            Assert.DoesNotContain("Weight", bad.Message);
            Assert.True(ValidationFunc.ValidateModelData<Scores>(new Scores { Years = 3, Level = "7", Weight = "9" }).isValid);
            // Eight characters with an upper-case letter, a lower-case letter, a digit and a
            // symbol meet a minimum length of 8 exactly.
            Assert.True(ValidationFunc.PasswordComplexity("Abcdef1!", 8).isValid);
        }

        /// <summary>
        /// Display has no setter, so a copy must skip it without failing.
        /// </summary>
        class Profile
        {
            public string Name { get; set; }
            public string Mail { get; set; }
            public string Display { get { return Name + " <" + Mail + ">"; } }
        }

        [Fact]
        public void BasicFunc_shortens_spells_joins_and_copies_plain_input()
        {
            // Leading and trailing spaces are expected to be trimmed when the text fits the limit.
            Assert.Equal("Ola Nordmann", BasicFunc.GetWord_CharacterLength(" Ola Nordmann ", 20));
            Assert.Equal("Hello", BasicFunc.GetFirstParagraphText("<p>Hello</p><p class=\"lead\">World</p>"));
            Assert.Equal("<p>Hello</p>", BasicFunc.GetFirstParagraph("<p>Hello</p><p>World</p>"));
            // 18 characters: "Senior" (6) + "..." (3) + "developer" (9), keeping the first and
            // last words and dropping the middle one.
            Assert.Equal("Senior...developer", BasicFunc.ShortenString_LastWord("Senior backend developer", 18));
            // A single word longer than 10 is cut to its first 10 characters with "..." added, 13
            // in all.
            Assert.Equal("Supercalif...", BasicFunc.ShortenString_LastWord("Supercalifragilistic", 10));
            // The input is 14 characters, exactly 12 before two trailing spaces; it is expected
            // back unchanged, spaces included.
            Assert.Equal("Ola Nordmann  ", BasicFunc.ShortenString("Ola Nordmann  ", 12));
            Assert.Equal("Five", BasicFunc.NumbersToWords(5));
            Assert.Equal("One Thousand and Five", BasicFunc.NumbersToWords(1005));
            Assert.Equal("", new string[0].JoinArray(","));

            // The source is an anonymous object with a lower-case "name", so names are expected to
            // match ignoring case. Mail is absent in the source and must stay untouched.
            Profile copy = BasicFunc.CopyPropertyValues(new Profile { Mail = "kept@example.com" }, new { name = "Ola" });
            Assert.Equal("Ola", copy.Name);
            Assert.Equal("kept@example.com", copy.Mail);
        }

        [Fact]
        public void XSS_finds_tags_in_a_query_and_lets_plain_text_pass()
        {
            Assert.True(XSS.isMatch("name=<b>Ola</b>"));
            // The percent-encoded angle bracket must be caught as well as the raw one.
            Assert.True(XSS.isMatch("name=%3Cb%3EOla"));
            // A plus sign and an encoded '#' in plain values are expected to pass.
            Assert.False(XSS.isMatch("name=Ola+Nordmann&skills=C%23"));
        }

        [Fact]
        public void SecurityFunc_Encrypt_gives_a_new_text_each_time()
        {
            // Two encryptions of the same text with the flag set are expected to differ.
            Assert.NotEqual(SecurityFunc.Encrypt("12", true), SecurityFunc.Encrypt("12", true));
        }

        /// <summary>
        /// Zero length and an empty name stand for a form posted with no file chosen.
        /// </summary>
        class EmptyFile : System.Web.HttpPostedFileBase
        {
            public override int ContentLength { get { return 0; } }
            public override string FileName { get { return ""; } }
        }

        class PngFile : System.Web.HttpPostedFileBase
        {
            public override int ContentLength { get { return 1; } }
            public override string FileName { get { return "photo.png"; } }
        }

        /// <summary>
        /// Reports one file and returns the same stub for any index.
        /// </summary>
        class Files : System.Web.HttpFileCollectionBase
        {
            readonly System.Web.HttpPostedFileBase file;
            public Files(System.Web.HttpPostedFileBase file) { this.file = file; }
            public override int Count { get { return 1; } }
            public override System.Web.HttpPostedFileBase this[int index] { get { return file; } }
        }

        [Fact]
        public void Common_UploadData_without_a_chosen_file_is_an_error()
        {
            // Expects the fixed error text when the only posted file is empty.
            Assert.Equal("Error, Invalid", Common.UploadData(new Files(new EmptyFile()), "1", "en", "page"));
        }

        [Fact]
        public void Image_validators_take_the_formats_given_or_the_default_ones()
        {
            Assert.True(ValidationFunc.ImageValidateRatio(new PngFile(), 0, 0).isValid);
            Assert.True(ValidationFunc.MultiImageValidate(new Files(new PngFile())).isValid);
            // When a format list is given, only those formats are allowed and the list is echoed
            // in the message, so the png fails.
            Assert.Equal("Images - Invalid file format ! (Allowed | .gif |)", ValidationFunc.ImageValidateRatioMinSize(new PngFile(), ".gif").Message);
        }

        [Fact]
        public void CheckFunc_rules()
        {
            Assert.True(CheckFunc.IsNumeric("42"));
            Assert.False(CheckFunc.IsNumeric("4x"));
            // Null is expected to give false rather than throw.
            Assert.False(CheckFunc.IsNumeric(null));
            Assert.True(CheckFunc.IsDouble("4.5"));
            Assert.False(CheckFunc.IsDouble("four"));
            Assert.True(CheckFunc.IsEmail("kari.hansen@example.co.uk"));
            Assert.False(CheckFunc.IsEmail("kari@"));
            // A space in the local part makes the address invalid.
            Assert.False(CheckFunc.IsEmail("kari hansen@example.com"));
            Assert.True(CheckFunc.IsLocalUrl("/candidate/viewcandidate"));
            // A protocol-relative path, a slash followed by a backslash, and an absolute URL must
            // all be rejected; only the root-relative path passes.
            Assert.False(CheckFunc.IsLocalUrl("//evil.example/"));
            Assert.False(CheckFunc.IsLocalUrl("/\\evil.example/"));
            Assert.False(CheckFunc.IsLocalUrl("http://evil.example/"));
        }
    }

    /// <summary>
    /// Named like the table so InsertData&lt;tblPosition&gt; can map its two properties onto
    /// columns; it has no CreateDate property.
    /// </summary>
    public class tblPosition
    {
        public string PositionName { get; set; }
        public string Description { get; set; }
    }

    public class DataTests
    {
        [Fact]
        public void SqlHelp_inserts_and_DataLayer_reads_through_the_database()
        {
            // A fresh GUID in the name keeps rows from earlier runs out of the query.
            string name = "Position " + System.Guid.NewGuid().ToString("N");
            new SqlHelp().InsertData<tblPosition>(new tblPosition { PositionName = name, Description = "Inserted with SqlHelp" }, "tblPosition");
            // The join condition never refers to t, so every matching position row gets role 1's
            // name. CreateDate is never set by the insert, so the test relies on the table filling
            // it.
            DataTable dt = DataLayer.Instance.SelectDatatable("Select t.PositionName, t.Description, t.CreateDate, t1.RoleName from tblPosition t left outer join tblMasterRole t1 on (t1.RoleID=1) where t.PositionName='" + name + "'");
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal("Inserted with SqlHelp", dt.Rows[0]["Description"]);
            Assert.Equal("Admin", dt.Rows[0]["RoleName"]);
            Assert.IsType<System.DateTime>(dt.Rows[0]["CreateDate"]);
        }

        [Fact]
        public void SqlHelp_inserts_and_updates_column_value_pairs_also_at_once_and_throws_on_errors()
        {
            string name = System.Guid.NewGuid().ToString("N");
            // Forty inserts run in parallel, each with its own SqlHelp. After the table name, the
            // arguments alternate column name and value.
            System.Threading.Tasks.Parallel.For(0, 40, i => new SqlHelp().InsertData("tblPosition", "PositionName", "Position", "Description", name + " " + i));
            // The first column and value select the row and the second pair is written, so the row
            // whose Description is name + " 3" gets PositionName "Lead".
            new SqlHelp().UpdateData("tblPosition", "Description", name + " 3", "PositionName", "Lead");
            DataTable dt = DataLayer.Instance.SelectDatatable("Select PositionName, Description from tblPosition where Description like '" + name + "%'");
            Assert.Equal(40, dt.Rows.Count);
            Assert.Equal("Lead", dt.Select("Description = '" + name + " 3'")[0]["PositionName"]);
            // The other 39 rows keep the PositionName they were inserted with.
            Assert.Equal(39, dt.Select("PositionName = 'Position'").Length);
            // Unlike DataLayer below, SqlHelp is expected to let a failing statement throw.
            Assert.ThrowsAny<System.Exception>(() => new SqlHelp().InsertData("tblNoSuchTable", "Name", "x"));
        }

        [Fact]
        public void DataLayer_answers_null_for_a_failing_statement_or_procedure()
        {
            // DataLayer is expected to swallow the error and return null for a bad query or an
            // unknown procedure.
            Assert.Null(DataLayer.Instance.SelectDatatable("Select * from tblNoSuchTable"));
            Assert.Null(DataLayer.Instance.ExecuteStoreProcedure("proc_tblNoSuch_Procedure", new System.Data.SqlClient.SqlParameter[0]));
            // A procedure call that runs is expected to return an object even with user id 0.
            Assert.NotNull(DataLayer.Instance.ExecuteStoreProcedure("proc_tblUserLogin_Approve", new[] {
                new System.Data.SqlClient.SqlParameter("@UserId", 0), new System.Data.SqlClient.SqlParameter("@Role", "1"), new System.Data.SqlClient.SqlParameter("@Status", 1) }));
        }
    }
}
