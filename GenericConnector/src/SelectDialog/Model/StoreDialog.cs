/*
 * Holds a store dialog's identity, the file cabinet it belongs to and its index fields, with a
 * test that matches it to a target and a copy that duplicates each field.
 */
using System.Collections.Generic;
using System.Linq;
using GenericConnector.StoreDialogInfo.Model;
using GenericConnector.TargetList.Model;

namespace GenericConnector.SelectDialog.Model
{
    /// <summary>
    /// A store dialog of a file cabinet: the index fields that a stored document gets.
    /// </summary>
    public class StoreDialog
    {
        public StoreDialog()
        {
            Fields = new List<StoreDialogField>();
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string FileCabinetId { get; set; }

        public List<StoreDialogField> Fields { get; set; }

        /// <summary>
        /// Only a file cabinet target whose Id equals FileCabinetId matches; a null target gives
        /// false.
        /// </summary>
        public bool IsForFileCabinet(Target target)
        {
            return target != null && target.IsFileCabinet && target.Id == FileCabinetId;
        }

        public StoreDialog Copy()
        {
            // Each field goes through its own Copy, so the copy gets its own field objects.
            return new StoreDialog { Id = Id, Name = Name, FileCabinetId = FileCabinetId, Fields = Fields.Select(f => f.Copy()).ToList() };
        }
    }
}
