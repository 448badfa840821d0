namespace DPA.Core.Storage.Impl.Util
{
  /// <summary>
  /// Stored records of one kind, by id.
  /// </summary>
  public interface IEntityStorage<TId, TEntity>
  {
    void Put(TId id, TEntity entity);
    bool TryGet(TId id, out TEntity entity);
    void Remove(TId id);
  }
}
