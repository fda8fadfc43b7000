/*
 * Stores and queries tag records through a data context that is either passed in or built from a
 * connection string. Read methods catch any exception, log it, and return an empty list or null.
 * Write methods stage their changes and call Save, which lets exceptions propagate to the caller's
 * own catch block, where they are turned into a null or false result. Delete clears the
 * project-tag links and submits them before removing the tag itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AdministratorConsole.Core.Models.DB;
using log4net;

namespace AdministratorConsole.Core.DataAccess {
	public class TagDataRepository : ITagDataRepository {
		private static readonly ILog _Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IRevitDataContext _dbContext;


		public TagDataRepository(string connectionString) {
			_dbContext = new RevitDataContext(connectionString);
		}

		public TagDataRepository(IRevitDataContext context) {
			_dbContext = context;
		}

		public IList<Tag> GetAll() {
			try {
				return _dbContext.Tags.ToList();
			} catch ( Exception e ) {
				_Log.Error("GetAll(): An exception occured retrieving tags", e);
				return new List<Tag>();
			}
		}

		public IList<Tag> GetAll(string tagName) {
			try {
				// Both sides are lowercased and matched as a substring, so "roof" matches a tag
				// whose value is "Flat Roof". Any failure, including a null tagName, yields an
				// empty list.
				return _dbContext.Tags.Where(t => t.Value.ToLower().Contains(tagName.ToLower())).ToList();
			} catch (Exception e) {
				_Log.Error("GetAll(): An exception occured retrieving tags", e);
				return new List<Tag>();
			}
		}

		public Tag Get(string value) {
			try {
				// Surrounding whitespace and case are ignored. If more than one tag matches,
				// SingleOrDefault throws, and that is caught and returned as null, the same result
				// as no match at all.
				return _dbContext.Tags.SingleOrDefault(t => t.Value.Trim().ToLower() == value.Trim().ToLower());
			} catch (Exception e) {
				_Log.Error("Get(): An exception occured retrieving tag '" + value + "'", e);
				return null;
			}
		}

		public Tag Insert(Tag tag) {
			try {
				_dbContext.Tags.InsertOnSubmit(tag);
				Save();
				return tag;
			} catch (Exception e) {
				_Log.Error("Insert(): An exception occured saving tag", e);
				try {
					// Withdraw the pending insert so later submits on this context are not blocked by it.
					_dbContext.Tags.DeleteOnSubmit(tag);
				} catch (Exception) {
				}
				// Callers must check for null, because a failed save returns null rather than the
				// tag.
				return null;
			}
		}

		public bool UpdateTagCategory(int tagCategoryId, int tagId) {
			Tag tag = null;
			try {
				tag = _dbContext.Tags.FirstOrDefault(t => t.Id == tagId);
			} catch ( Exception e ) {
				_Log.Error("Unable to retrieve tag: " + tagId.ToString(), e);
				return false;
			}


			// A missing tag id gives false without calling Save.
			if ( tag != null ) {
				try {
					tag.TagCategoryId = tagCategoryId;
					Save();

					return true;
				} catch ( Exception e ) {
					_Log.Error("Unable to update tag category: " + tagCategoryId.ToString() + ", " + tagId.ToString(), e);
					return false;
				}
			} else
				return false;
		}

		public bool UpdateValue(int tagId, string value) {
			Tag tag = null;
			try {
				tag = _dbContext.Tags.FirstOrDefault(t => t.Id == tagId);
			} catch (Exception e) {
				_Log.Error("Unable to retrieve tag: " + tagId.ToString(), e);
				return false;
			}


			if (tag != null) {
				try {
					tag.Value = value;
					Save();

					return true;
				} catch (Exception e) {
					_Log.Error("Unable to update tag value: " + tagId.ToString() + ", " + value, e);
					return false;
				}
			}

			return false;
		}

		public bool Delete(int tagId) {
			try {
				// The links are submitted in their own Save before the tag is touched. If that
				// first Save succeeds and the second fails, the links stay removed, the tag
				// remains, and false is returned.
				foreach (ProjectTag projectTag in _dbContext.ProjectTags.Where(pt => pt.TagId == tagId)) {
					_dbContext.ProjectTags.DeleteOnSubmit(projectTag);
				}

				Save();

				// An unknown tagId matches nothing here, yet both Saves still run and true is
				// returned.
				foreach ( Tag tag in _dbContext.Tags.Where(t => t.Id == tagId) ) {
					_dbContext.Tags.DeleteOnSubmit(tag);
				}

				Save();
				return true;
			} catch (Exception e) {
				_Log.Error("Unable to delete tag: " + tagId.ToString(), e);
				return false;
			}
		}


		/// <summary>
		/// Save has no catch, so the try blocks in Insert, the update methods and Delete decide the
		/// result.
		/// </summary>
		public void Save() {
			_dbContext.SubmitChanges();
		}
	}
}
