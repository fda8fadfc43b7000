/*
 * Holds a Project together with two DateTime values and a count; all four are set only by the
 * constructor, and the private setters keep code outside the class from changing them.
 */
using Telsavia.Tasks.DataAccess;
using System;

namespace Telsavia.Tasks
{
    internal class DormantProjectInfo
    {
        public Project p { get; private set; }
        public DateTime lastModified { get; private set; }
        public DateTime recently { get; private set; }
        public int count { get; private set; }

        public DormantProjectInfo(Project p, DateTime lastModified, DateTime recently, int count)
        {
            this.p = p;
            this.lastModified = lastModified;
            this.recently = recently;
            this.count = count;
        }
    }
}
