/*
 * Matches a model when any pipe-separated entry in Urns passes the model's MatchesModelId check.
 * GetModelId pulls the id segment out of a file urn by splitting on colons, dots and question
 * marks.
 */
using System;

namespace Telsavia.Tasks.DataAccess
{
    internal class UrnListTarget : IFileBasedTarget
    {
        public string Urns { get; set; }

        public bool Matches(RevitServerModel model)
        {
            foreach (string opt in Urns.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (model.MatchesModelId(opt))
                    return true;
            }

            return false;
        }

        internal static string GetModelId(string fileUrn)
        {
            try
            {
                string[] parts = fileUrn.Split(new char[] { ':', '.', '?' });

                int posn = parts.GetLength(0);

                // A trailing "version..." part is skipped: "urn:a:b.xyz?version=2" splits into
                // urn, a, b, xyz, version=2 and yields "xyz"; without it, the last part is
                // returned.
                if (parts[posn - 1].StartsWith("version"))
                {
                    return parts[posn - 2];
                }

                return parts[posn - 1];
            }

            catch (Exception)
            {
                // Any failure, such as a null urn or a lone "version..." part with no earlier
                // segment, returns the input unchanged.
                return fileUrn;
            }
        }
    }
}
