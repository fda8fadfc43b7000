/*
 * Builds request bodies as JSON strings for data-management commands, items, versions, folders,
 * storage locations and webhook calls. The methods are static and share no state. Most serialize
 * anonymous objects or model classes with Newtonsoft.Json. The signed-URL, delete, webhook and
 * project-list bodies are joined by string concatenation instead. Item bodies create their first
 * version inline: the tip relationship and the included entry both use the local id "1", which
 * links them. The webhook create and patch bodies share one filter rule that gives null, empty and
 * other filters three different endings.
 */
using System.Collections.Generic;
using System.IO;
using Dalrafen.SkyScraperApiProxy.Models;
using Dalrafen.SkyScraperMonitor.Models;
using Newtonsoft.Json;

namespace Dalrafen.SkyScraperApiProxy
{
    internal static class CreateJSONHelper
    {

        /// <summary>
        /// Builds a commands body whose CheckPermission extension carries the actions to test, with
        /// the single folder as its only resource.
        /// </summary>
        internal static string CreateCheckPermissionJSON(string folderId, List<string> actionsToTest)
        {
            var commandsJSON = new CommandPermissionsJSON { jsonapi = new Jsonapi { version = "1.0" } };
            var dataIDList = new List<Datum>
            {
                new Datum {type = "folders", id = folderId}
            };
            commandsJSON.data = new DataForPermissions
            {
                type = "commands",
                attributes = new AttributesForPermissions { extension = new ExtensionForPermissions {
                    type = "commands:autodesk.core:CheckPermission", version = "1.0.0",
                    data = new RequiredActions { requiredActions = actionsToTest } }}, 
                relationships = new RelationshipsForPermissions { resources = new Resources { data = dataIDList } }
            };

            return JsonConvert.SerializeObject(commandsJSON);
        }

        /// <summary>
        /// Uses the same commands envelope as above, but with a caller-chosen command type and the
        /// item urn as the only resource. No extension data is sent.
        /// </summary>
        internal static string CreateCommandJSON(string commandType, string itemUrn)
        {
            var commandsJSON = new CommandJSON { jsonapi = new Jsonapi { version = "1.0" } };
            var dataIDList = new List<Datum>
            {
                new Datum {type = "items", id = itemUrn}
            };
            commandsJSON.data = new Data
            {
                type = "commands",
                attributes = new Attributes { extension = new Extension { type = commandType, version = "1.0.0" } },
                relationships = new Relationships { resources = new Resources { data = dataIDList } }
            };

            return JsonConvert.SerializeObject(commandsJSON);
        }

        /// <summary>
        /// With the defaults this returns ' {"minutesExpiration" : 60, "singleUse" : true}', and
        /// the leading space is part of the string.
        /// </summary>
        internal static string CreatePostSignedUrlJson(int minutesExp = 60, bool singleUse = true)
        {
            return " {\"minutesExpiration\" : " + minutesExp.ToString() + ", \"singleUse\" : " + (singleUse ? "true" : "false") + "}";
        }
        /// <summary>
        /// Builds a versions body whose extension type marks the version deleted; its item
        /// relationship points at m.Urn.
        /// </summary>
        internal static string CreateDeleteJSON(SkyScraperApiModel m)
        {
            return "{\"jsonapi\":{\"version\":\"1.0\"},\"data\":{ " +
                    "\"type\":\"versions\"," +
                    "\"attributes\":{" +
                        "\"extension\":{ " +
                            "\"type\":\"versions:autodesk.core:Deleted\",\"version\":\"1.0\"" +
                        "}" +
                    "}," +
                    "\"relationships\":{" +
                        "\"item\":{" +
                            "\"data\":{" +
                                "\"type\":\"items\"," +
                                "\"id\":\"" + m.Urn +
                        "\"    } } }} } ";
        }
        /// <summary>
        /// The filter ending has three cases. Null gives no filter key. Empty gives
        /// "filter":"null", the word null as a string. Any other value is quoted in. Example:
        /// ("active", "rvt") gives {"status":"active", "autoReactivateHook":"true" , "filter":"rvt"
        /// }. autoReactivateHook is always sent as the string true.
        /// </summary>
        internal static string PatchWebHookJSON(string status, string extensionFilter)
        {
            // This default covers the empty-string case; the branches below replace it for null
            // and for non-empty input.
            string filterstring = ", \"filter\":\"null\" }";
            if (string.IsNullOrEmpty(extensionFilter))
            {
                if (extensionFilter == null)    //leave the end the same as used to be
                    filterstring = "}";
            }
            else
                filterstring = ", \"filter\":\"" + extensionFilter + "\" }";
            return "{\"status\":\"" + status + "\", \"autoReactivateHook\":\"true\" " + filterstring;
        }

        /// <summary>
        /// Carries only autoReactivateHook "false", so status and filter are absent from this
        /// patch.
        /// </summary>
        internal static string PatchWebHookJSONDeactivate()
        {
            return "{\"autoReactivateHook\":\"false\"}";
        }

        /// <summary>
        /// Writes callbackUrl, scope.folder and hookAttribute.projectId, the same paths
        /// GetAllDataWebHooks reads back. It also writes autoReactivateHook "true" and a filter
        /// ending chosen exactly as in PatchWebHookJSON.
        /// </summary>
        internal static string CreateWebHookJSON(string folderUrn, string projectId, string callback, string extensionFilter)
        {
            string filterstring = ", \"filter\":\"null\" }";
            if (string.IsNullOrEmpty(extensionFilter))
            {
                if (extensionFilter == null)    //leave the end the same as used to be
                    filterstring = "}";
            }
            else
                filterstring = ", \"filter\":\"" + extensionFilter + "\" }";
            return "{\"callbackUrl\":\"" + callback +
               "\", \"scope\":{\"folder\":\"" + folderUrn +
               "\"}, \"hookAttribute\":{\"projectId\":\"" + projectId +
               "\"}, \"autoReactivateHook\":\"true\" " +
               filterstring;
        }

        /// <summary>
        /// Builds an items body that creates a file in folderId. The tip points at the included
        /// version with local id "1", which carries only the file name.
        /// </summary>
        internal static string CreateNewCopyVersionJSON(string projectId, string folderId, string file, string fileType, string parentId)
        {
            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "items",
                    relationships = new
                    {
                        tip = new
                        {
                            data = new
                            {
                                type = "versions",
                                id = "1"
                            }
                        },
                        parent = new
                        {
                            data = new
                            {
                                type = "folders",
                                id = folderId
                            }
                        }
                    }
                },
                included = new object[] { new { type = "versions", id = "1", attributes = new { name = file } } }
            });
        }

        /// <summary>
        /// Builds a versions body that adds a version named fileName to the existing item itemId.
        /// No storage relationship is included.
        /// </summary>
        internal static string CreateUpdateCopyVersionJSON(string itemId, string projectId, string targetFolderId, string fileName, string extensionType, string parentId)
        {

            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "versions",
                    attributes = new { name = fileName, extension = new { version = "1.0" } },
                    relationships = new
                    {
                        item = new
                        {
                            data = new
                            {
                                type = "items",
                                id = itemId
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// One id/value pair. CreateAttributeList serializes a list of these as
        /// [{"id":…,"value":…}].
        /// </summary>
        public class Root
        {
            public int id { get; set; }
            public object value { get; set; }
        }

        /// <summary>
        /// Builds an items body together with its first version. The item takes fileType as its
        /// extension type, and the included version takes versionsType and links to the storage
        /// object storageId. Path.GetFileName keeps only the name, so dir/a.rvt is sent as a.rvt.
        /// </summary>
        internal static string CreateNewVersionJSON(string storageId, string projectId, string folderId, string file, string fileType, string versionsType)
        {
            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "items",
                    attributes = new
                    {
                        displayName = Path.GetFileName(file),
                        extension = new
                        {
                            type = fileType,
                            version = "1.0"
                        }
                    },
                    relationships = new
                    {
                        tip = new
                        {
                            data = new
                            {
                                type = "versions",
                                id = "1"
                            }
                        },
                        parent = new
                        {
                            data = new
                            {
                                type = "folders",
                                id = folderId
                            }
                        }
                    }
                },
                included = new object[]
                {
                        new
                        {
                            // The same local id "1" as the tip relationship above ties this
                            // version to the new item.
                            type = "versions",
                            id = "1",
                            attributes = new
                            {
                                name = Path.GetFileName(file),
                                extension = new
                                {
                                    type = versionsType,
                                    version = "1.0"
                                }
                            },
                            relationships = new
                            {
                                storage = new
                                {
                                    data = new
                                    {
                                        type = "objects",
                                        id = storageId
                                    }
                                }
                            }
                        }
                }
            });
        }
        /// <summary>
        /// Builds a versions body for an existing item, linking itemId and the storage object
        /// storageId. The name is the file name without its directories.
        /// </summary>
        internal static string CreateUpdateVersionJSON(string itemId, string storageId, string file, string versionsType)
        {

            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "versions",
                    attributes = new {
                        name = Path.GetFileName(file),
                        extension = new
                        {
                            type = versionsType,
                            version = "1.0"
                        }
                    },
                    relationships = new
                    {
                        item = new
                        {
                            data = new
                            {
                                type = "items",
                                id = itemId
                            }
                        },
                        storage = new
                        {
                            data = new
                            {
                                type = "objects",
                                id = storageId
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Builds an objects body for a storage location named after the file, targeting folderId.
        /// </summary>
        internal static string CreateStorageLocationJSON(string file, string folderId)
        {
            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "objects",
                    attributes = new
                    {
                        name = Path.GetFileName(file)
                    },
                    relationships = new
                    {
                        target = new
                        {
                            data = new
                            {
                                type = "folders",
                                id = folderId
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Builds a versions body carrying versionId and sets both displayName and name to
        /// newFileName.
        /// </summary>
        internal static string CreateRenameApi(SkyScraperApiModel itemToRename, string versionId, string newFileName)
        {
            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "versions",
                    id = versionId,
                    attributes = new
                    {
                        displayName = newFileName,
                        name = newFileName
                    }
                }
            });
        }

        /// <summary>
        /// Builds a folders body under parentId with a fixed folder extension type.
        /// </summary>
        internal static string CreateNewFolderJSON(string parentId, string folderName)
        {
            return JsonConvert.SerializeObject(new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "folders",
                    attributes = new
                    {
                        name = folderName,
                        extension = new
                        {
                            type = "folders:autodesk.bim360:Folder",
                            version = "1.0"
                        }
                    },
                    relationships = new
                    {
                        parent = new
                        {
                            data = new
                            {
                                type = "folders",
                                id = parentId
                            }
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Builds a JSON array of quoted project ids by concatenation. Ids p1 and p2 give ["p1",
        /// "p2"], and an empty list gives [].
        /// </summary>
        internal static string GetProjectJSONForDataManagementChanges(IList<SkyScraperApiProject> apiProjectsInUse)
        {
            string projects = "";
            foreach (var project in apiProjectsInUse)
            {
                // The first id gets no leading comma; every later id is prefixed with ", ".
                if (projects == "")
                    projects = "\"" + project.Id + "\"";
                else
                    projects += ", \"" + project.Id + "\"";
            }
            return "[" + projects + "]";
        }

        /// <summary>
        /// Turns each dictionary entry into a Root, so {5: "x"} gives [{"id":5,"value":"x"}]. The
        /// output follows the dictionary's enumeration order.
        /// </summary>
        internal static string CreateAttributeList(IDictionary<int, string> attributesToUpdate)
        {
            var root = new List<Root>();
            foreach (var kv in attributesToUpdate)
            {
                root.Add(new Root() { id = kv.Key, value = kv.Value });
            }

            return JsonConvert.SerializeObject(root);
        }
    }
}
