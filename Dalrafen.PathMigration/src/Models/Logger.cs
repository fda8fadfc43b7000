// The tool logs through 025's Logger (the same file is compiled into this part).
global using Logger = Dalrafen.UnifiedSyncMigration.Models.Logger;
