-- Space planning tables of the main database: server-wide FFE catalogs and type codes, and each
-- project's parameters, levels, functional areas, departments and room types.
CREATE TABLE SpaceProgramFFECatalog (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    IsActive BIT NOT NULL DEFAULT 1
)
GO
CREATE TABLE SpaceProgramFFECatalogItem (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    FFECatalogId INT NOT NULL,
    Name NVARCHAR(250) NULL,
    Category NVARCHAR(250) NULL,
    Subcategory NVARCHAR(250) NULL,
    FFECode NVARCHAR(100) NULL,
    ItemCode NVARCHAR(100) NULL,
    Family NVARCHAR(250) NULL,
    IsModeled BIT NOT NULL DEFAULT 0
)
GO
CREATE TABLE SpaceProgramRoomTypeCode (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Code NVARCHAR(100) NOT NULL,
    Description NVARCHAR(500) NULL
)
GO
CREATE TABLE SpaceProgramDepartmentCode (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    Code NVARCHAR(100) NOT NULL,
    Description NVARCHAR(500) NULL
)
GO
CREATE TABLE SpaceProgramParameterCategory (
    Id INT NOT NULL PRIMARY KEY,
    Name NVARCHAR(100) NOT NULL,
    Value NVARCHAR(100) NULL
)
GO
INSERT INTO SpaceProgramParameterCategory (Id, Name, Value) VALUES (1, 'RoomType', 'Room Type')
INSERT INTO SpaceProgramParameterCategory (Id, Name, Value) VALUES (2, 'Requirement', 'Requirement')
INSERT INTO SpaceProgramParameterCategory (Id, Name, Value) VALUES (3, 'Program', 'Program')
GO
CREATE TABLE SpaceProgramParameter (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    ProjectId INT NOT NULL,
    ParametersCategoryId INT NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    DataType NVARCHAR(50) NULL,
    Description NVARCHAR(500) NULL,
    Range NVARCHAR(MAX) NULL,
    Ordinal INT NOT NULL DEFAULT 0,
    IsCalculatedParameter BIT NOT NULL DEFAULT 0,
    Formula NVARCHAR(MAX) NULL,
    HasError BIT NOT NULL DEFAULT 0,
    Error NVARCHAR(MAX) NULL,
    LastModifiedUtc DATETIME NULL
)
GO
CREATE TABLE SpaceProgramLevel (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    ProjectId INT NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    Ordinal INT NOT NULL DEFAULT 0,
    TotalArea DECIMAL(18,2) NOT NULL DEFAULT 0,
    NetSquareFeet DECIMAL(18,2) NOT NULL DEFAULT 0,
    RevitLevel NVARCHAR(250) NULL
)
GO
CREATE TABLE SpaceProgramFunctionalArea (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    ProjectId INT NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    IsActive BIT NOT NULL DEFAULT 1
)
GO
CREATE TABLE SpaceProgramDepartment (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    ProjectId INT NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    Color NVARCHAR(50) NULL,
    DepartmentCode NVARCHAR(100) NULL,
    TargetArea DECIMAL(18,2) NOT NULL DEFAULT 0,
    IsTargetArea BIT NOT NULL DEFAULT 0,
    IsActive BIT NOT NULL DEFAULT 1,
    ParentId INT NULL,
    DepartmentNumber NVARCHAR(50) NULL,
    FullDepartmentNumber NVARCHAR(250) NULL,
    ParentExternalId NVARCHAR(50) NULL
)
GO
CREATE TABLE SpaceProgramRoomType (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    Name NVARCHAR(250) NOT NULL,
    ProjectId INT NOT NULL,
    Area DECIMAL(18,2) NOT NULL DEFAULT 0,
    GrossFactor DECIMAL(18,2) NOT NULL DEFAULT 0,
    Occupancy INT NOT NULL DEFAULT 0,
    Code NVARCHAR(100) NULL
)
GO
CREATE TABLE SpaceProgramRoomTypeParameter (
    RoomTypeId INT NOT NULL,
    ParameterId INT NOT NULL,
    Value NVARCHAR(MAX) NULL,
    PRIMARY KEY (RoomTypeId, ParameterId)
)
GO
CREATE TABLE SpaceProgramRoomTypeFFERequirement (
    Id INT IDENTITY(1,1) NOT NULL PRIMARY KEY,
    ExternalId NVARCHAR(50) NOT NULL,
    RoomTypeId INT NOT NULL,
    FFECode NVARCHAR(100) NOT NULL,
    Quantity INT NOT NULL DEFAULT 0,
    IsModeled BIT NULL
)
GO
-- The category of the project settings the space planning pages read by name (ProjectSettingRepository);
-- the ProjectSetting and ProjectSettingCategory tables are the core database's (020's mapping).
INSERT INTO ProjectSettingCategory (Name) VALUES ('SpaceProgramSetup')
GO
