CREATE TABLE [dbo].[Installshield] (
    [ISSchema] NVARCHAR(50) NOT NULL
)
