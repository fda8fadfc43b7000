-- Space planning tables of a project's own database: the program (scenarios, requirements and their
-- parameter values, adjacency rules) and the spaces and FFE items found in the project's models.
CREATE TABLE SpaceProgramScenario (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    IsActive BIT NOT NULL DEFAULT 0,
    CreatedBy NVARCHAR(250) NULL,
    CreatedDate DATETIME NOT NULL,
    Description NVARCHAR(MAX) NULL
)
GO
CREATE TABLE SpaceProgramRequirement (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    ReqId AS (Id),
    RoomTypeId INT NOT NULL,
    ScenarioId INT NULL,
    NoRooms INT NOT NULL DEFAULT 0,
    LevelId INT NULL,
    Area DECIMAL(18,2) NOT NULL DEFAULT 0,
    FunctionalAreaId INT NULL,
    DepartmentId INT NULL,
    CreatedBy NVARCHAR(250) NULL,
    CreatedDate DATETIME NOT NULL,
    ModifiedBy NVARCHAR(250) NULL,
    ModifiedDate DATETIME NULL
)
GO
CREATE TABLE SpaceProgramRoomRequirementParameter (
    RoomRequirementId INT NOT NULL,
    ParameterId INT NOT NULL,
    Value NVARCHAR(MAX) NULL,
    PRIMARY KEY (RoomRequirementId, ParameterId)
)
GO
CREATE TABLE SpaceProgramAdjacencyRule (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    DepartmentId NVARCHAR(50) NULL,
    RoomType1Id NVARCHAR(50) NOT NULL,
    RoomType2Id NVARCHAR(50) NOT NULL,
    AdjacencyType NVARCHAR(100) NOT NULL,
    RequirementType NVARCHAR(100) NOT NULL,
    Distance DECIMAL(18,2) NOT NULL DEFAULT 0
)
GO
CREATE TABLE SpaceProgramActualSpace (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    CADIdentifier NVARCHAR(250) NULL,
    CADType NVARCHAR(50) NULL,
    ActualArea DECIMAL(18,2) NOT NULL DEFAULT 0,
    RequirementId INT NULL,
    LevelId INT NULL,
    ModelRefId INT NOT NULL DEFAULT 0,
    UniqueId NVARCHAR(250) NULL,
    CreatedBy NVARCHAR(250) NULL,
    CreatedDate DATETIME NULL,
    ModifiedBy NVARCHAR(250) NULL,
    ModifiedDate DATETIME NULL
)
GO
CREATE TABLE SpaceProgramActualSpaceFFEItem (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    ActualSpaceId INT NOT NULL,
    FFERequirementId INT NULL,
    FFECode NVARCHAR(100) NULL,
    Quantity INT NOT NULL DEFAULT 0,
    UserId NVARCHAR(250) NULL,
    ModelRefId INT NOT NULL DEFAULT 0
)
GO
