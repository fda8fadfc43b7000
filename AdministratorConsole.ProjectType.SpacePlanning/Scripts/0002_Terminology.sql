-- The terminology system settings: the names the pages use for each level of the program hierarchy.
INSERT INTO SettingCategories (Name, Description, SortOrder, Visible, IsPluginCategory)
VALUES ('Space Programming Terminology', 'Space Programming Terminology', 100, 1, 1)
GO
INSERT INTO SystemSettings (Name, Value, DataType, Description, SortOrder, CategoryId)
SELECT 'Functional Area', 'Functional Area', 'String', 'Name used for functional areas', 1, c.Id FROM SettingCategories c WHERE c.Name = 'Space Programming Terminology'
INSERT INTO SystemSettings (Name, Value, DataType, Description, SortOrder, CategoryId)
SELECT 'Department', 'Department', 'String', 'Name used for departments', 2, c.Id FROM SettingCategories c WHERE c.Name = 'Space Programming Terminology'
INSERT INTO SystemSettings (Name, Value, DataType, Description, SortOrder, CategoryId)
SELECT 'Sub Department', 'Sub Department', 'String', 'Name used for sub departments', 3, c.Id FROM SettingCategories c WHERE c.Name = 'Space Programming Terminology'
INSERT INTO SystemSettings (Name, Value, DataType, Description, SortOrder, CategoryId)
SELECT 'Level', 'Level', 'String', 'Name used for levels', 4, c.Id FROM SettingCategories c WHERE c.Name = 'Space Programming Terminology'
GO
