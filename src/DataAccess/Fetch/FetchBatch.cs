using System.Collections.Generic;

using Microsoft.Xrm.Sdk;

using Telrevia.CRM.Plugins.DataAccess.Entities;

namespace Telrevia.CRM.Plugins.DataAccess.Fetch
{
    /// <summary>
    /// Creates temporary storage for the recipient entities
    /// </summary>
    public class FetchBatch
    {
        /// <summary>
        /// Capacity limit; a size of zero or less makes the batch full from the start, so every Add
        /// throws.
        /// </summary>
        private readonly int _size;

        public FetchBatch(int size)
        {
            _size = size;
            Entities = new List<RecipientEntity>(0);
        }

        /// <summary>
        /// Returns all entities, which were added to the batch
        /// </summary>
        public List<RecipientEntity> Entities { get; }

        /// <summary>
        /// Returns number of entities in the batch
        /// </summary>
        public int TotalRecords => Entities.Count;

        /// <summary>
        /// Returns value indicating whether it's possible to add new entities (true) or not (false)
        /// </summary>
        public bool IsFull => Entities.Count >= _size;

        /// <summary>
        /// Adds entity to the batch
        /// </summary>
        /// <param name="entity"></param>
        public void Add(RecipientEntity entity)
        {
            if (IsFull)
                throw new InvalidPluginExecutionException($"Batch (limit = {_size}) is already full. Cannot insert one more entity.");

            Entities.Add(entity);
        }

        /// <summary>
        /// Adds in order until full. Entities added before the exception stay in the batch; e.g.
        /// size 10 with 8 present and 5 given leaves 10 and reports 3 not inserted.
        /// </summary>
        public void AddMany(List<RecipientEntity> entities)
        {
            var insertedCounter = 0;
            foreach (var entity in entities)
            {
                if (IsFull)
                    throw new InvalidPluginExecutionException($"Batch (limit = {_size}) is already full. Cannot insert {entities.Count - insertedCounter} entities more.");

                Entities.Add(entity);
                insertedCounter++;
            }
        }
    }
}
