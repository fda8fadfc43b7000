-- SelvaTia: what RevitDataContext's mapping does not cover. SelvaTiaSetup.CreateDatabase runs it
-- after the mapped tables are made; batches are separated by GO lines.

-- Model metric summaries, written by ModelMetricSummaryService (HealthServices'
-- RefreshModelMeticsSummary): every metric reading of a project's models, from RevitPerformance...
CREATE TABLE [dbo].[AllModelMetricSummary] (
    [ProjectId] INT NOT NULL,
    [ModelPath] NVARCHAR(1024) NOT NULL,
    [Metric] NVARCHAR(100) NOT NULL,
    [Value] FLOAT NULL,
    [Created] DATETIME NULL,
    [ModelSize] FLOAT NULL
)
GO
-- ... and each model's latest reading of each metric, which the reporting feed
-- ModelMetricSummaries serves.
CREATE TABLE [dbo].[ModelMetricSummary] (
    [ProjectId] INT NOT NULL,
    [ModelPath] NVARCHAR(1024) NOT NULL,
    [Metric] NVARCHAR(100) NOT NULL,
    [Value] FLOAT NULL,
    [Created] DATETIME NULL,
    [ModelSize] FLOAT NULL
)
GO
-- The monitoring service's weekly backup (SelvaTiaBackupManager): SelvaTia to @BackupLocation, then
-- the backup's ServerProcess row is completed, which starts the next 7 days.
CREATE PROCEDURE [dbo].[RunSelvaTiaBackup] @ServerProcessId INT, @BackupLocation NVARCHAR(4000)
AS
BACKUP DATABASE [SelvaTia] TO DISK = @BackupLocation WITH INIT;
UPDATE [dbo].[ServerProcess] SET [Status] = 'Completed', [Completed] = GETDATE() WHERE [Id] = @ServerProcessId;
GO
