namespace DortaTor.Csa.Factories
{
    /// <summary>
    /// A class interface that represents a factory that is able to create types and release types which is used to manage memory efficently and reuse as needed.
    /// </summary>
    /// <typeparam name="T">The item to manage record of.</typeparam>
    public interface ITypeFactory<T>
    {
        /// <summary>
        /// Creates a new item in which the factory takes ownership of.
        /// </summary>
        /// <returns>A newly created item.</returns>
        T GetById(string id);

        /// <summary>
        /// Release the item back to the factory.
        /// </summary>
        /// <param name="instance">The instance to release.</param>
        void Release(T instance);
    }
}
