namespace DPA.Core.Storage.Impl.Util
{
  /// <summary>
  /// Stored records of one kind, by id; only named by the storage interfaces, as this program keeps
  /// no such storage.
  /// </summary>
  public interface IEntityStorage<TId, TEntity>
  {
  }
}
