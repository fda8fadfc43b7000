/*
 * Builds the JSON request bodies for the data management endpoints: folders, storage objects,
 * items, versions and completing a multipart upload, plus a parser that splits a storage id into
 * object and bucket keys. Each builder fills in an anonymous object graph and serializes it with
 * Json.NET, so the anonymous property names become the JSON keys exactly as written. The
 * JObject-based builders read keys such as "filename", "id" and "version" from the file and folder
 * objects passed in. A missing key gives a null token, and calling ToString on it throws
 * NullReferenceException. Methods share no state beyond the constant-valued properties.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace TaskActions.BIM360
{
    public static class BIM360DataHelper
    {
        public static int SIGNED_URL_MAX_COUNT => 25;
        /// <summary>
        /// 2097152 * 100 is evaluated in int arithmetic as 209715200 (200 × 1024 × 1024), which
        /// fits in an int and is then widened to double.
        /// </summary>
        public static double TWO_HUNDRED_MB_IN_BYTES => 2097152 * 100;
        /// <summary>
        /// Typed as object, so the boxed 30 is written into query strings by string.Format as "30".
        /// </summary>
        public static object SignedUploadMinutesExpiration => 30;

        /// <summary>
        /// Produces a JSON:API document that creates a folder named folderName directly under
        /// parentId, tagged with the BIM 360 folder extension type.
        /// </summary>
        public static string GetCreateNewFolderJSON(string parentId, string folderName)
        {
            var jsonPolicy = new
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
            };
            return JsonConvert.SerializeObject(jsonPolicy);
        }

        /// <summary>
        /// Unlike GetCreateNewFolderJSON, this wraps the folder in a CreateFolder command. The
        /// command's resources list points at a placeholder folder with id "1", and the folder's
        /// own definition, with its name and parent, travels in the included array under that same
        /// id.
        /// </summary>
        public static string GetCreateFolderJSON(string parentFolderId, string folderName)
        {
            var jsonPolicy = new
            {
                data = new
                {
                    type = "commands",
                    attributes = new
                    {
                        extension = new
                        {
                            type = "commands:autodesk.core:CreateFolder",
                            version = "1.0.0"
                        }
                    },
                    relationships = new
                    {
                        resources = new
                        {
                            data = new object[]
                            {
                                new
                                {
                                    // The two entries are linked only by this shared type and id,
                                    // so this value must stay identical to the id of the included
                                    // folder below.
                                    type = "folders",
                                    id = "1"
                                }
                            }
                        }
                    }
                },
                included = new object[]
                {
                    new
                    {
                        // The id here is the string "1", matching the reference above, so it
                        // serializes with quotes.
                        type = "folders",
                        id = "1",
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
                                    id = parentFolderId
                                }
                            }
                        }
                    }
                }
            };
            return JsonConvert.SerializeObject(jsonPolicy);
        }

        /// <summary>
        /// Splits an id of the form prefix:...:bucket/object. Example: "a:b:mybucket/file.rvt"
        /// splits on '/' into "a:b:mybucket" and "file.rvt"; the first part then splits on ':' and
        /// its last piece "mybucket" becomes the bucket key, giving ["file.rvt", "mybucket"]. The
        /// returned order is object key first, bucket key second. storageId must be non-null, since
        /// Split is called on it directly.
        /// </summary>
        public static string[] GetBucketAndObjectNameFromId(string storageId)
        {
            string[] parts = storageId.Split('/');
            if (parts.Length < 2)
                throw new ApplicationException("Incorrect format for storage id " + storageId);
            // Only the segment right after the first '/' is taken, so "x:b/o/p" yields object key
            // "o" and the rest is dropped.
            string objectKey = parts[1];
            string[] bucketParts = parts[0].Split(':');
            // Requires at least one ':' before the slash, so "bucket/obj" with no colon throws
            // here.
            if (bucketParts.Length < 2)
                throw new ApplicationException("Incorrect format for storage id bucket " + storageId);
            string bucketKey = bucketParts[bucketParts.Length - 1];
            // Catches ids such as "a:/obj" (the last bucket piece is "") or "a:b/" (the object
            // piece is "").
            if (string.IsNullOrEmpty(objectKey) || string.IsNullOrEmpty(bucketKey))
                throw new ApplicationException("Empty value in storage id bucket " + storageId);
            return new[] { objectKey, bucketKey };
        }

        /// <summary>
        /// Body for creating a storage object in the target folder. Path.GetFileName strips any
        /// directory part, so a filename of "dir/model.rvt" is sent as "model.rvt".
        /// </summary>
        public static string GetJSONForStorageLocation(JObject folder, JObject file)
        {
            var jsonPolicy = new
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
                        name = Path.GetFileName(file["filename"].ToString())
                    },
                    relationships = new
                    {
                        target = new
                        {
                            data = new
                            {
                                type = "folders",
                                id = folder["id"].ToString()
                            }
                        }
                    }
                }
            };

            return JsonConvert.SerializeObject(jsonPolicy);
        }

        /// <summary>
        /// Creates a new item together with its first version in one request. The item's tip
        /// relationship points at version id "1", which is defined in the included array and bound
        /// to the storage object storageId. The item displayName uses the raw filename, without the
        /// Path.GetFileName stripping done in GetJSONForStorageLocation.
        /// </summary>
        public static string GetCreateNewVersionJSON(JObject project, JObject folder, JObject file, string storageId)
        {
            var jsonPolicy = new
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
                        displayName = file["filename"].ToString(),
                        extension = new
                        {
                            type = file["uploadType"],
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
                                id = folder["id"].ToString()
                            }
                        }
                    }
                },
                included = new object[]
                {
                    new
                    {
                        // This version and the tip reference above share type "versions" and id
                        // "1", so change both together. Its extension type comes from
                        // file["version"], while the item's comes from file["uploadType"]; that
                        // value is passed as a JToken and serialized as its raw value rather than
                        // through ToString.
                        type = "versions",
                        id = "1",
                        attributes = new
                        {
                            name = file["filename"].ToString(),
                            extension = new
                            {
                                type = file["version"].ToString(),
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
            };
            return JsonConvert.SerializeObject(jsonPolicy);
        }
        
        /// <summary>
        /// Adds a version to an existing item. The item relationship takes the item id from
        /// file["id"], and the storage relationship points at storageId, so the new version's
        /// content is that storage object.
        /// </summary>
        public static string GetJSONForUpdatingVersion(JObject folder, JObject file, string storageId)
        {
            var jsonPolicy = new
            {
                jsonapi = new
                {
                    version = "1.0"
                },
                data = new
                {
                    type = "versions",
                    attributes = new
                    {
                        name = file["filename"].ToString(),
                        extension = new
                        {
                            type = file["version"].ToString(),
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
                                id = file["id"].ToString()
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
            };
            return JsonConvert.SerializeObject(jsonPolicy);
        }

        /// <summary>
        /// Builds the body that completes a signed multipart upload. With eTags, for example
        /// uploadKey "k", size 10 and eTags ["a","b"], it yields
        /// {"uploadKey":"k","size":10,"eTags":["a","b"]}. With null eTags only {"uploadKey":"k"} is
        /// produced and fileSize is ignored. An empty eTags list still takes the first branch.
        /// </summary>
        static internal string getCompleteUploadJSON(string uploadKey, long fileSize, System.Collections.Generic.IList<string> eTags)
        {
            if (eTags != null)
            {
                var ret = Newtonsoft.Json.JsonConvert.SerializeObject(
                    new
                    {
                        uploadKey = uploadKey,
                        size = fileSize,
                        eTags = eTags
                    });
                return ret;
            }
            else
            {
                var ret = Newtonsoft.Json.JsonConvert.SerializeObject(
                    new
                    {
                        uploadKey = uploadKey

                    });
                return ret;
            }
        }
    }
}
