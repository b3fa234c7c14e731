-- DorveNor schema: tables, stored procedures, the three roles and the first approved Admin.
-- Runs unchanged on SQL Server and on the stand-in in stubs/sqlserver.
CREATE TABLE tblMasterRole (RoleID int NOT NULL PRIMARY KEY, RoleName nvarchar(50) NOT NULL);
INSERT INTO tblMasterRole (RoleID, RoleName) VALUES (1, N'Admin');
INSERT INTO tblMasterRole (RoleID, RoleName) VALUES (2, N'Recruiter');
INSERT INTO tblMasterRole (RoleID, RoleName) VALUES (3, N'User');
CREATE TABLE tblUserLogin (UserID int IDENTITY(1,1) PRIMARY KEY, UserName nvarchar(200), UserEmail nvarchar(200) NOT NULL,
    pic nvarchar(500), Status int NOT NULL DEFAULT 0, Role int NULL, CreateDate datetime DEFAULT getdate());
INSERT INTO tblUserLogin (UserName, UserEmail, pic, Status, Role) VALUES (N'Admin', N'admin@dorvenor.local', N'', 1, 1);
CREATE TABLE tblCandidate (CandidateID int IDENTITY(1,1) PRIMARY KEY, CandidateName nvarchar(200) NOT NULL, EmailID nvarchar(200),
    Mobile nvarchar(50), Skills nvarchar(500), Experience nvarchar(50), CreatedBy int, CreateDate datetime DEFAULT getdate());
CREATE TABLE tblPosition (PositionID int IDENTITY(1,1) PRIMARY KEY, PositionName nvarchar(200) NOT NULL, Description nvarchar(max),
    CreatedBy int, CreateDate datetime DEFAULT getdate());
CREATE TABLE tblApplicants (ApplicantID int IDENTITY(1,1) PRIMARY KEY, PositionID int NOT NULL, CandidateID int NOT NULL,
    Status nvarchar(50) NOT NULL DEFAULT N'Selected', InterviewDate datetime NULL, Interviewer int NULL, Remarks nvarchar(max),
    CreatedBy int, CreateDate datetime DEFAULT getdate());
CREATE TABLE tblInterviewInputs (InputID int IDENTITY(1,1) PRIMARY KEY, ApplicantID int NOT NULL, Status nvarchar(50) NOT NULL,
    Feedback nvarchar(max), UserID int, CreateDate datetime DEFAULT getdate());
CREATE TABLE tblApplicantsComment (CommentID int IDENTITY(1,1) PRIMARY KEY, ApplicantID int NOT NULL, Comment nvarchar(max) NOT NULL,
    UserID int, CreateDate datetime DEFAULT getdate(), UpdateDate datetime NULL);
GO
CREATE PROCEDURE proc_tblUserLogin_Select @UserEmail nvarchar(200) AS
SELECT t.*, t1.RoleName FROM tblUserLogin t LEFT OUTER JOIN tblMasterRole t1 ON (t.Role = t1.RoleID) WHERE t.UserEmail = @UserEmail;
GO
CREATE PROCEDURE proc_tblUserLogin_Insert @UserName nvarchar(200), @UserEmail nvarchar(200), @pic nvarchar(500) AS
INSERT INTO tblUserLogin (UserName, UserEmail, pic, Status) VALUES (@UserName, @UserEmail, @pic, 0);
GO
CREATE PROCEDURE proc_tblUserLogin_Approve @UserId int, @Role int, @Status int AS
UPDATE tblUserLogin SET Role = @Role, Status = @Status WHERE UserID = @UserId;
GO
CREATE PROCEDURE proc_tblCandidate_Save @CandidateID int, @CandidateName nvarchar(200), @EmailID nvarchar(200), @Mobile nvarchar(50),
    @Skills nvarchar(500), @Experience nvarchar(50), @CreatedBy int AS
INSERT INTO tblCandidate (CandidateName, EmailID, Mobile, Skills, Experience, CreatedBy)
    SELECT @CandidateName, @EmailID, @Mobile, @Skills, @Experience, @CreatedBy WHERE @CandidateID = 0;
UPDATE tblCandidate SET CandidateName = @CandidateName, EmailID = @EmailID, Mobile = @Mobile, Skills = @Skills, Experience = @Experience
    WHERE CandidateID = @CandidateID;
GO
CREATE PROCEDURE proc_tblCandidate_Search @Search nvarchar(200) AS
SELECT CandidateID, CandidateName, EmailID, Mobile, Skills, Experience FROM tblCandidate
    WHERE CandidateName LIKE @Search OR EmailID LIKE @Search OR Skills LIKE @Search ORDER BY CandidateName;
GO
CREATE PROCEDURE proc_tblPosition_Save @PositionID int, @PositionName nvarchar(200), @Description nvarchar(max), @CreatedBy int AS
INSERT INTO tblPosition (PositionName, Description, CreatedBy) SELECT @PositionName, @Description, @CreatedBy WHERE @PositionID = 0;
UPDATE tblPosition SET PositionName = @PositionName, Description = @Description WHERE PositionID = @PositionID;
GO
CREATE PROCEDURE proc_tblApplicants_Insert @PositionID int, @CandidateID int, @CreatedBy int AS
INSERT INTO tblApplicants (PositionID, CandidateID, Status, CreatedBy) VALUES (@PositionID, @CandidateID, N'Selected', @CreatedBy);
GO
CREATE PROCEDURE proc_tblApplicants_Delete @PositionID int, @CandidateID int AS
DELETE FROM tblApplicants WHERE PositionID = @PositionID AND CandidateID = @CandidateID;
GO
CREATE PROCEDURE proc_tblApplicants_Status @PositionID int, @CandidateID int, @Status nvarchar(50) AS
UPDATE tblApplicants SET Status = @Status WHERE PositionID = @PositionID AND CandidateID = @CandidateID;
GO
CREATE PROCEDURE proc_tblApplicants_Update @PositionID int, @CandidateID int, @InterviewDate datetime, @Interviewer int, @Remarks nvarchar(max) AS
UPDATE tblApplicants SET InterviewDate = @InterviewDate, Interviewer = @Interviewer, Remarks = @Remarks
    WHERE PositionID = @PositionID AND CandidateID = @CandidateID;
GO
CREATE PROCEDURE proc_tblInterviewInputs_Insert @ApplicantID int, @Status nvarchar(50), @Feedback nvarchar(max), @UserID int AS
INSERT INTO tblInterviewInputs (ApplicantID, Status, Feedback, UserID) VALUES (@ApplicantID, @Status, @Feedback, @UserID);
UPDATE tblApplicants SET Status = @Status WHERE ApplicantID = @ApplicantID;
GO
CREATE PROCEDURE proc_tblApplicantsComment_Save @CommentID int, @ApplicantID int, @Comment nvarchar(max), @UserID int AS
INSERT INTO tblApplicantsComment (ApplicantID, Comment, UserID) SELECT @ApplicantID, @Comment, @UserID WHERE @CommentID = 0;
UPDATE tblApplicantsComment SET Comment = @Comment, UpdateDate = getdate() WHERE CommentID = @CommentID;
GO
