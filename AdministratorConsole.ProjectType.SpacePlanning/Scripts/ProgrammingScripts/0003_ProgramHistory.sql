-- Dated snapshots of a project's program (REST SpaceProgramming/{id}/snapshot), read by the
-- reporting API: the requirements and the actual spaces, with their names copied in as text.
CREATE TABLE SpaceProgramRequirementHistory (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DateRecorded DATETIME NOT NULL,
    RequirementId INT NOT NULL,
    RoomType NVARCHAR(250) NULL,
    Department NVARCHAR(250) NULL,
    Level NVARCHAR(250) NULL,
    FunctionalArea NVARCHAR(250) NULL,
    NumRooms INT NOT NULL,
    RoomArea DECIMAL(18,2) NOT NULL,
    TotalArea DECIMAL(18,2) NOT NULL
)
GO
CREATE TABLE SpaceProgramActualSpaceHistory (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    DateRecorded DATETIME NOT NULL,
    CADIdentifier NVARCHAR(250) NULL,
    ReqId INT NULL,
    RoomType NVARCHAR(250) NULL,
    Department NVARCHAR(250) NULL,
    Level NVARCHAR(250) NULL,
    FunctionalArea NVARCHAR(250) NULL,
    ActualArea DECIMAL(18,2) NOT NULL
)
GO
