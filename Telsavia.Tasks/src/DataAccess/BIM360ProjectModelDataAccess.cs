using log4net;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks.DataAccess
{
  /// <summary>
  /// Each method opens and disposes its own data context, so returned entities outlive it.
  /// Associations not loaded before return cannot be lazily loaded afterwards.
  /// </summary>
  internal class BIM360ProjectModelDataAccess
  {
    private readonly string _connStr = string.Empty;

    public BIM360ProjectModelDataAccess(string connStr)
    {
      _connStr = connStr;
    }

    /// <summary>
    /// Get all models in project
    /// </summary>
    /// <param name="projectId"></param>
    /// <returns></returns>
    public IList<SkyscraperProjectModel> Get(int projectId)
    {
      try
      {
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          return dc.SkyscraperProjectModels.Where(spm => 
            spm.SkyscraperProjectId == projectId).ToList();
        }
      }
      catch (Exception ex)
      {
        _log.Error(" Get(" + projectId + "): Unable to retrieve skyscraper projects", ex);
        // A failed query yields an empty list, the same result as a project with no models.
        return new List<SkyscraperProjectModel>();
      }
    }

    /// <summary>
    /// Get a individual model by model Id
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="modelId"></param>
    /// <returns></returns>
    public SkyscraperProjectModel Get(int projectId, string modelId)
    {
      try
      {
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          return dc.SkyscraperProjectModels.FirstOrDefault(spm => 
            spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);
        }
      }
      catch (Exception ex)
      {
        _log.Error("Get(): Unable to retrieve skyscraper model", ex);
        // null covers both no matching record and a failed query.
        return null;
      }
    }

    public SkyscraperProjectModel Get(int projectId, string modelId, int token)
    {
      try
      {
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          // Rows with a null OauthTokenId never match, whatever token is passed.
          return dc.SkyscraperProjectModels.FirstOrDefault(spm => 
            spm.SkyscraperProjectId == projectId && spm.ModelId == modelId && 
              (spm.OauthTokenId != null && spm.OauthTokenId == token));
        }
      }
      catch (Exception ex)
      {
        _log.Error("Get(): Unable to retrieve skyscraper model", ex);
        return null;
      }
    }

    /// <summary>
    /// Get the models matching a model Guid
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="modelGuid"></param>
    /// <returns></returns>
    internal List<SkyscraperProjectModel> GetByModelGuid(int projectId, string modelGuid)
    {
      try
      {
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          var models = dc.SkyscraperProjectModels.Where(spm => 
            spm.SkyscraperProjectId == projectId && spm.Guid == modelGuid).ToList();

          // Returns null when no row has this guid. Otherwise it returns a list, which the filter
          // below may leave empty.
          if (models.Count > 0)
          {
            // A single match is returned even when its path is shared or consumed. The filter
            // applies only to duplicates.
            if (models.Count > 1)
            {
              _log.Debug($"Removing shared/consumed items found in {models.Count} models with guid={modelGuid}.");
              // The result is empty if every duplicate lies under a shared or consumed folder.
              var result = models.Where(x => !isSharedConsumed(x.FullPath)).ToList();
              if (result.Count > 1)
              {
                _log.Warn($"Still {result.Count} documents found with guid={modelGuid}: " +
                $"{string.Join(";", result.Select(x => x.FullPath))}! Will update dates on all of them.");
              }
              return result;
            }
            return models;
          }
          return null;
        }
      }
      catch (Exception ex)
      {
        // A null FullPath makes isSharedConsumed throw, which also ends here and returns null.
        _log.Error($"GetByModelGuid(): Unable to retrieve skyscraper model with guid={modelGuid} in project={projectId}!\"", ex);
        return null;
      }
    }

    /// <summary>
    /// Insert a project model
    /// </summary>
    /// <param name="skyscraperProjectModel"></param>
    public SkyscraperProjectModel Insert(SkyscraperProjectModel skyscraperProjectModel)
    {
      try
      {
        // create datacontext
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          _log.Debug("Inserting SkyscraperModel : " + skyscraperProjectModel.ModelId + " " + skyscraperProjectModel.Name + " - " + skyscraperProjectModel.OauthTokenId);

          dc.SkyscraperProjectModels.InsertOnSubmit(skyscraperProjectModel);

          // save changes to the data store
          Save(dc);

          return skyscraperProjectModel;
        }
      }
      catch (Exception ex)
      {
        // Save logs and rethrows, so a failed insert is logged twice and returns null.
        _log.Error("Insert(): Error inserting SkyscraperProjectModel", ex);
        return null;
      }
    }

    /// <summary>
    /// Update a project model
    /// </summary>
    /// <param name="tokenId"></param>
    /// <param name="modelId"></param>
    /// <param name="modelName"></param>
    /// <param name="modelCreated"></param>
    /// <param name="modelLastUpdated"></param>
    public SkyscraperProjectModel Update(
      int projectId, 
      int tokenId, 
      string modelId, 
      string modelName, 
      long modelSize, 
      int modelVersion, 
      DateTime modelCreated, 
      DateTime modelLastUpdated, 
      string guid, string projGuid, string fullPath, string modelType, string folderId)
    {
      SkyscraperProjectModel model = null;

      using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
      {

        // retrieve the existing model for this token if it exists

        try
        {
          // Only a record owned by this token is updated. A record with another token or none is
          // left alone, and null is returned.
          model = dc.SkyscraperProjectModels.FirstOrDefault(spm => 
            spm.SkyscraperProjectId == projectId && spm.ModelId == modelId
            && (spm.OauthTokenId != null && spm.OauthTokenId == tokenId));
        }
        catch (Exception ex)
        {
          _log.Error("Update(): Unable to retrieve skyscraper project models", ex);
          return null;
        }

        // if we found the model, save new values
        if (model != null)
        {
          // Set the model properties
          model.Name = modelName;
          model.Size = modelSize;
          // Version and LastUpdated never move backwards. For example, a stored version 5 and an
          // incoming 3 keeps 5.
          model.Version = modelVersion > model.Version ? modelVersion : model.Version;
          model.Created = modelCreated;
          model.LastUpdated = !model.LastUpdated.HasValue || modelLastUpdated > model.LastUpdated ? modelLastUpdated : model.LastUpdated;
          model.Guid = guid;
          model.ProjectGuid = projGuid;
          model.FullPath = fullPath;
          model.ModelType = modelType;
          model.FolderId = folderId;
          // LastPublished and LastPublishedVersion take the incoming values as given. In the
          // example above, LastPublishedVersion becomes 3 while Version stays 5.
          model.LastPublished = modelLastUpdated;
          model.LastPublishedVersion = modelVersion;
          model.OauthTokenId = tokenId;

          // save changes to the data store
          try
          {
            Save(dc);
            return model;
          }
          catch (Exception ex)
          {
            _log.Error("Update(" + projectId + ", " + modelId + ", " + modelName + ", " + modelSize + ", " + modelVersion + "): Unable to updating skyscraper project model", ex);
            return null;
          }
        }
      }

      // Reached when no record matched, giving the same null as a failure.
      return null;
    }

    /// <summary>
    /// Remove a model when it's no longer in the project
    /// </summary>
    /// <param name="projectId"></param>
    /// <param name="modelIds"></param>
    public int RemoveDeleted(int projectId, IList<string> modelIds)
    {
      // Records of the project whose ModelId is absent from modelIds are deleted, so an empty
      // modelIds deletes every record of the project. Errors are not caught here; Save rethrows
      // them to the caller.
      bool shouldSave = false;
      List<SkyscraperProjectModel> models = null;
      int numDeleted = 0;

      // Create datacontext
      using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
      {
        // Get the project's models in the RevitSync Database
        models = dc.SkyscraperProjectModels.Where(spm => spm.SkyscraperProjectId == projectId).ToList();

        if (models.Count > 0)
        {
          // The project association is read while the context is still open.
          _log.Debug("Checking the existence of " + models.Count + " models in " + models.First().SkyscraperProject.Name);
        }

        // For each Model in the revitSync database
        foreach (SkyscraperProjectModel model in models)
        {
          // Start off assuming it's been deleted
          bool isDeleted = false;

          // Check to see if it exists in BIM360
          foreach (string modelId in modelIds)
          {
            // If I find a match
            if (model.ModelId == modelId)
            {
              // Stop looking and don't flag it for deletion
              isDeleted = true;
              break;
            }
          }

          // If I found no match
          if (!isDeleted)
          {
            // Delete the Model Monitor
            // Mark It for Deletion
            numDeleted++;
            _log.Info("Removing Skyscraper Model no longer present: " + model.Name + " Id: " + model.ModelId + " Last Updated: " + model.LastUpdated);
            shouldSave = true;
            // Deletes are only queued. Nothing reaches the database until the single Save below.
            dc.SkyscraperProjectModels.DeleteOnSubmit(model);
          }
        }

        // If I made any changes
        if (shouldSave)
        {
          // Save Them
          Save(dc);
        }
      }
      // The count is returned only when Save succeeded, since a failed save throws.
      return numDeleted;
    }

    /// <summary>
    /// Unlike the other Update, this matches on project and ModelId without a token check. It
    /// changes only Version and LastUpdated.
    /// </summary>
    internal SkyscraperProjectModel Update(int projectId, string modelId, int modelVersion, DateTime modelLastUpdated)
    {
      SkyscraperProjectModel model = null;

      using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
      {

        // retrieve the existing model if it exists

        try
        {
          model = dc.SkyscraperProjectModels.FirstOrDefault(spm => 
            spm.SkyscraperProjectId == projectId && spm.ModelId == modelId);
        }
        catch (Exception ex)
        {
          _log.Error("Update(): Unable to retrieve skyscraper project models", ex);
          return null;
        }

        // if we found the model, save new values
        if (model != null)
        {
          // If it is already updated to the same version and revitLastModified as this existing model
          if (modelVersion == model.Version && modelLastUpdated <= model.LastUpdated) 
          {
            // No write when the version is unchanged and the date is not newer. Other cases still
            // pass through the max rules below, so an older version or date never overwrites a
            // newer one.
            return model;
          }
          _log.Debug("Updating modification date and version on synced document: " + model.Name);
            model.Version = modelVersion > model.Version ? modelVersion : model.Version;
            model.LastUpdated = !model.LastUpdated.HasValue || modelLastUpdated > model.LastUpdated ? modelLastUpdated : model.LastUpdated;

            // save changes to the data store
            try
            {
              Save(dc);
              return model;
            }
            catch (System.Data.Linq.ChangeConflictException cce)
            {
              // A change conflict is logged as a warning, not an error, and returns null with the
              // record left unchanged.
              _log.Warn("Update(" + projectId + ", " + modelId + ", " + modelVersion + "): Unable to updating skyscraper project model due to change conflict. Will retry later.", cce);
              return null;
            }
            catch (Exception ex)
            {
              _log.Error("Update(" + projectId + ", " + modelId + ", " + modelVersion + "): Unable to updating skyscraper project model", ex);
              return null;
            }
        }
      }

      return null;
    }

    /// <summary>
    /// Remove the deleted model
    /// </summary>
    /// <param name="skyscraperProjectModel"></param>
    public void RemoveDeleted(SkyscraperProjectModel skyscraperProjectModel)
    {
      try
      {
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          //grab model from monitor
          SkyscraperProjectModel model = dc.SkyscraperProjectModels.Where(spm => spm.ModelId == skyscraperProjectModel.ModelId && spm.SkyscraperProjectId == skyscraperProjectModel.SkyscraperProjectId).FirstOrDefault();

          // delete the model and save the changes
          if (model != null)
          {
            dc.SkyscraperProjectModels.DeleteOnSubmit(model);
            Save(dc);
          }
        }
      }
      catch (Exception ex)
      {
        // Failures are logged and swallowed, so the caller cannot tell whether the record was
        // removed.
        _log.Error("Error removing deleted skyscraper model " + skyscraperProjectModel.Name, ex);
      }
    }

    internal IList<SkyscraperProjectModel> GetAllSkyscraperProjectModels()
    {
      try
      {
        using (TaskDataClassesDataContext dc = new TaskDataClassesDataContext(_connStr))
        {
          return dc.SkyscraperProjectModels.ToList();
        }
      }
      catch (Exception ex)
      {
        _log.Error("GetAll(): Unable to retrieve skyscraper model;", ex);
        // Returns null on failure, unlike Get(projectId), which returns an empty list.
        return null;
      }   

    }

    /// <summary>
    /// Matches whole path segments, case-insensitive, split on both slash kinds. 'A/Shared/x.rvt'
    /// gives true and 'A/SharedFiles/x.rvt' gives false. A null path throws.
    /// </summary>
    internal static bool isSharedConsumed(string absTarget)
    {
      var split = absTarget.ToLower().Split(new char[] { '\\', '/' });
      return split.Contains("shared") || split.Contains("consumed");

    }

    #region helper methods

    /// <summary>
    /// Helper method for saving changes to the datastore
    /// </summary>
    /// <param name="context"></param>
    public void Save(TaskDataClassesDataContext context)
    {
      try
      {
        context.SubmitChanges();
      }
      catch (Exception ex)
      {
        _log.Error("Error updating Skyscraper Project Models", ex);
        // Rethrows after logging so that each caller's own catch decides the return value.
        throw;
      }
    }
    #endregion

    private static readonly ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
  }
}
