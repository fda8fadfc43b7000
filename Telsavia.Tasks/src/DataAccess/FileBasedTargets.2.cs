/*
 * Filters a model list through one of two IFileBasedTarget matchers. When a second matcher is
 * supplied, it alone decides: each input model it accepts is returned with no extension check, and
 * the list may be empty. Otherwise the first matcher is combined with an extension test, and null,
 * not an empty list, signals no match.
 */
using Telsavia.Tasks.ModelProcessor;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telsavia.Tasks.DataAccess
{
    internal class FileBasedTargets
    {
        internal FileBasedTargets(IFileBasedTarget fb)
        {
            FileBasedTarget = fb;
            UrnTarget = null;
        }

        internal FileBasedTargets(IFileBasedTarget fb, IFileBasedTarget urn) : this(fb)
        {
            UrnTarget = urn;
        }

        private IFileBasedTarget FileBasedTarget { get; set; }

        private IFileBasedTarget UrnTarget { get; set; }

        internal List<RevitServerModel> Matches(List<RevitServerModel> inputModels, string[] extensions)
        {
            List<RevitServerModel> outModels = new List<RevitServerModel>();

            // Returns early, so neither the extension list nor the first matcher is consulted
            // whenever UrnTarget is set.
            if (UrnTarget != null)
            {
                List<RevitServerModel> tmpModels = new List<RevitServerModel>();

                foreach (RevitServerModel model in inputModels)
                {
                    if (UrnTarget.Matches(model))
                        tmpModels.Add(model);
                }

                return tmpModels;
            }

            if (FileBasedTarget != null)
            {
                foreach (var model in inputModels)
                {
                    if (FileBasedTarget.Matches(model))
                    {
                        // Compares the upper-cased last three path characters, so "Tower.rvt"
                        // gives "RVT", which passes when extensions holds "RVT". A null or empty
                        // extensions array accepts every matched model.
                        if ((extensions == null || extensions.Length == 0) || extensions.Contains(model.Path.Substring(model.Path.Length - 3).ToUpper()))
                        {
                            outModels.Add(model);
                        }
                    }
                }
            }

            if (outModels.Count == 0)
                return null;

            return outModels;
        }
    }
}
