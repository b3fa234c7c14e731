using System.ComponentModel.DataAnnotations;
using System.Data;
using CommonFunc;
using Xunit;

namespace DorveNor.Tests
{
    public class RuleTests
    {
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

        static validate Check(string name, string mail, string code, string title = "", string free = "<b>")
        {
            return ValidationFunc.ValidateModelData<Form>(new Form { Name = name, Mail = mail, Code = code, PageTitle = title, Free = free });
        }

        [Fact]
        public void ValidateModelData_passes_good_data_and_reports_each_broken_rule()
        {
            validate ok = Check("Ola O'Brien", "ola@example.com", "C#", "Senior developer: C#, SQL");
            Assert.True(ok.isValid, ok.Message);
            Assert.Equal("", ok.Message);

            validate bad = Check("", "not-an-email", "toolong");
            Assert.False(bad.isValid);
            Assert.Contains("<li>Name: Enter name</li>", bad.Message);
            Assert.Contains("<li>Mail: Bad e-mail</li>", bad.Message);
            Assert.Contains("<li>Code: 2 to 5</li>", bad.Message);

            Assert.Contains("Code: 2 to 5", Check("Ola", "ola@example.com", "C").Message);
        }

        [Fact]
        public void ValidateModelData_refuses_special_characters_in_text_and_titles()
        {
            Assert.Contains("<li>Name: Special Character not Allowed</li>", Check("<script>", "ola@example.com", "ab").Message);
            Assert.Contains("<li>PageTitle: Special Character not Allowed</li>", Check("Ola", "ola@example.com", "ab", "Title {x}").Message);
        }

        [Fact]
        public void SpecialCharacterFunc_lets_ordinary_text_through()
        {
            foreach (string text in new[] { "Ola Nordmann", "ola.nordmann+cv@example.com", "+47 900 00 000", "2026-12-20T10:00", "C#, SQL Server", "5 years (senior)" })
            {
                Assert.True(SpecialCharacterFunc.TextBoxString(text), text);
            }
            Assert.False(SpecialCharacterFunc.TextBoxString("a<b"));
            Assert.True(SpecialCharacterFunc.TextAreaString("<p>Good <b>fit</b></p>"));
            Assert.False(SpecialCharacterFunc.TextAreaString("<img src=x onerror=alert(1)>"));
            Assert.True(SpecialCharacterFunc.Alias("senior-developer-2"));
            Assert.False(SpecialCharacterFunc.Alias("senior developer"));
        }

        [Fact]
        public void CheckFunc_rules()
        {
            Assert.True(CheckFunc.IsNumeric("42"));
            Assert.False(CheckFunc.IsNumeric("4x"));
            Assert.False(CheckFunc.IsNumeric(null));
            Assert.True(CheckFunc.IsDouble("4.5"));
            Assert.False(CheckFunc.IsDouble("four"));
            Assert.True(CheckFunc.IsEmail("kari.hansen@example.co.uk"));
            Assert.False(CheckFunc.IsEmail("kari@"));
            Assert.False(CheckFunc.IsEmail("kari hansen@example.com"));
            Assert.True(CheckFunc.IsLocalUrl("/candidate/viewcandidate"));
            Assert.False(CheckFunc.IsLocalUrl("//evil.example/"));
            Assert.False(CheckFunc.IsLocalUrl("/\\evil.example/"));
            Assert.False(CheckFunc.IsLocalUrl("http://evil.example/"));
        }
    }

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
            string name = "Position " + System.Guid.NewGuid().ToString("N");
            new SqlHelp().InsertData<tblPosition>(new tblPosition { PositionName = name, Description = "Inserted with SqlHelp" }, "tblPosition");
            DataTable dt = DataLayer.Instance.SelectDatatable("Select t.PositionName, t.Description, t.CreateDate, t1.RoleName from tblPosition t left outer join tblMasterRole t1 on (t1.RoleID=1) where t.PositionName='" + name + "'");
            Assert.Equal(1, dt.Rows.Count);
            Assert.Equal("Inserted with SqlHelp", dt.Rows[0]["Description"]);
            Assert.Equal("Admin", dt.Rows[0]["RoleName"]);
            Assert.IsType<System.DateTime>(dt.Rows[0]["CreateDate"]);
        }

        [Fact]
        public void DataLayer_answers_null_for_a_failing_statement_or_procedure()
        {
            Assert.Null(DataLayer.Instance.SelectDatatable("Select * from tblNoSuchTable"));
            Assert.Null(DataLayer.Instance.ExecuteStoreProcedure("proc_tblNoSuch_Procedure", new System.Data.SqlClient.SqlParameter[0]));
            Assert.NotNull(DataLayer.Instance.ExecuteStoreProcedure("proc_tblUserLogin_Approve", new[] {
                new System.Data.SqlClient.SqlParameter("@UserId", 0), new System.Data.SqlClient.SqlParameter("@Role", "1"), new System.Data.SqlClient.SqlParameter("@Status", 1) }));
        }
    }
}
