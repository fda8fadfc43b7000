/*
 * Reads a server's folder tree and model list over HTTP and copies them into Folder and File
 * objects. AddContents walks folders depth first, sending one request per folder, while GetFiles
 * lists the models of one folder. Both go through getContents, which builds the URL from the host
 * and version given to the constructor and parses the JSON reply. FullName uses '/' separators and
 * InternalId uses '|', and GetFiles converts the first form into the second.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using Dalrafen.ProjectUtility.Objects;

namespace Dalrafen.ProjectUtility.Business
{
   /// <summary>
   /// Client of a Revit Server's Admin REST service (RevitServerAdminRESTService{version}): reads
   /// the folders and models under a server path. Paths use '|' between folders, e.g. "Projects|A".
   /// </summary>
   class RevitServer
   {
      /// <summary>
      /// A null or empty userName falls back to the account name of the running process, which is
      /// then sent in the User-Name header.
      /// </summary>
      public RevitServer(string host, string version, string userName)
      {
         _host = host;
         _version = version;
         _userName = string.IsNullOrEmpty(userName) ? Environment.UserName : userName;
      }

      /// <summary>
      /// Adds the sub folders under the given server path to f, and theirs below them.
      /// </summary>
      public void AddContents(Folder f, string path)
      {
         // Example: with f.FullName "/" and path "|", a sub folder "Projects" gets FullName
         // "/Projects" and InternalId "|Projects", and its child "A" gets "/Projects/A" and
         // "|Projects|A". A failing request throws out of the recursion, and folders already added
         // stay in place.
         var contents = getContents(path);
         // A reply without a Folders member leaves the list null, which is treated as no sub
         // folders.
         foreach (var sub in contents.Folders ?? new List<FolderInfo>())
         {
            var child = new Folder
            {
               Name = sub.Name,
               FullName = f.FullName.TrimEnd('/') + "/" + sub.Name,
               InternalId = path.TrimEnd('|') + "|" + sub.Name,
               HostName = _host,
               Parent = f
            };
            f.Children.Add(child);
            AddContents(child, (string)child.InternalId);
         }
      }

      /// <summary>
      /// Adds the models in folder f as files named RSN://host/path/model.rvt.
      /// </summary>
      public void GetFiles(Folder f)
      {
         var contents = getContents(f.FullName.Trim('/').Replace('/', '|'));
         foreach (var model in contents.Models ?? new List<ModelInfo>())
         {
            f.Files.Add(new File()
            {
               Name = model.Name,
               FullName = "RSN://" + _host + "/" + f.FullName.Trim('/') + "/" + model.Name,
               Size = model.Size
            });
         }
      }

      /// <summary>
      /// The trimmed path is escaped as a single URL segment, so each '|' becomes %7C. Each request
      /// carries a new Operation-GUID.
      /// </summary>
      private Contents getContents(string path)
      {
         var url = "http://" + _host + "/RevitServerAdminRESTService" + _version + "/AdminRESTService.svc/" +
                   Uri.EscapeDataString(path.Trim('|')) + "/contents";
         var req = (HttpWebRequest)WebRequest.Create(url);
         req.Headers.Add("User-Name", _userName);
         req.Headers.Add("User-Machine-Name", Environment.MachineName);
         req.Headers.Add("Operation-GUID", Guid.NewGuid().ToString());
         using (var resp = req.GetResponse())
         using (var stream = resp.GetResponseStream())
         {
            // JSON member names must match Folders, Models, Name and Size exactly. Missing members
            // stay null or zero.
            return (Contents)new DataContractJsonSerializer(typeof(Contents)).ReadObject(stream);
         }
      }

      [DataContract]
      class Contents
      {
         [DataMember] public List<FolderInfo> Folders { get; set; }
         [DataMember] public List<ModelInfo> Models { get; set; }
      }

      [DataContract]
      class FolderInfo
      {
         [DataMember] public string Name { get; set; }
      }

      [DataContract]
      class ModelInfo
      {
         [DataMember] public string Name { get; set; }
         [DataMember] public long Size { get; set; }
      }

      private string _host;
      private string _version;
      private string _userName;
   }
}
