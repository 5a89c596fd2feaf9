/*
 * Looks up the files attached to a record by its Entity value, and answers whether any exist by
 * counting that same list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalraRen.Data;
using ZalraRen.Utility;

namespace ZalraRen.Service
{
    public interface ITAppendixFileBll : IBaseBll<TAppendixFile>
    {
        IList<TAppendixFile> FindListByEntityId(string entityId);
        bool IsEntityHasAppdixFile(string entityId);
    }

    public class TAppendixFileBll : BaseBll<TAppendixFile>, ITAppendixFileBll
    {
        /// <summary>The files attached to a record.</summary>
        public IList<TAppendixFile> FindListByEntityId(string entityId)
        {
            // Entity must equal entityId exactly; the list is ordered by UploadDate.
            return FindListByPropertyHql(new[] { "Entity" }, new[] { entityId }, new[] { "=" }, "UploadDate");
        }

        /// <summary>Whether a record has a file attached.</summary>
        public bool IsEntityHasAppdixFile(string entityId)
        {
            // Loads the whole list to count it; an empty list means no file.
            return FindListByEntityId(entityId).Count > 0;
        }
    }
}
