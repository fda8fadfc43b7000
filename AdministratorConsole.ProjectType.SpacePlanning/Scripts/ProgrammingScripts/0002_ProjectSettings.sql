-- The project's program setup settings, kept in the main database under the SpaceProgramSetup category.
INSERT INTO [SelvaTia].[dbo].[ProjectSetting] (ProjectId, CategoryId, Name, Value)
SELECT $projectId$, c.Id, 'Units', 'Imperial' FROM [SelvaTia].[dbo].[ProjectSettingCategory] c WHERE c.Name = 'SpaceProgramSetup'
INSERT INTO [SelvaTia].[dbo].[ProjectSetting] (ProjectId, CategoryId, Name, Value)
SELECT $projectId$, c.Id, 'FFECatalog', '' FROM [SelvaTia].[dbo].[ProjectSettingCategory] c WHERE c.Name = 'SpaceProgramSetup'
INSERT INTO [SelvaTia].[dbo].[ProjectSetting] (ProjectId, CategoryId, Name, Value)
SELECT $projectId$, c.Id, 'OnlyCoordinatorsAllowed', 'False' FROM [SelvaTia].[dbo].[ProjectSettingCategory] c WHERE c.Name = 'SpaceProgramSetup'
INSERT INTO [SelvaTia].[dbo].[ProjectSetting] (ProjectId, CategoryId, Name, Value)
SELECT $projectId$, c.Id, 'RoomTypeAreaEnforcement', 'False' FROM [SelvaTia].[dbo].[ProjectSettingCategory] c WHERE c.Name = 'SpaceProgramSetup'
INSERT INTO [SelvaTia].[dbo].[ProjectSetting] (ProjectId, CategoryId, Name, Value)
SELECT $projectId$, c.Id, 'IsRoomRequirementOneToOne', 'False' FROM [SelvaTia].[dbo].[ProjectSettingCategory] c WHERE c.Name = 'SpaceProgramSetup'
GO
