namespace Structure
{
    /// <summary>
    /// Applies a modification to an operand.
    /// </summary>
    public interface IObjectModificator<in T>
    {
        /// <summary>
        /// The contravariant T lets a modifier for a base type be used where a modifier for a
        /// derived type is expected.
        /// </summary>
        void Modify(T operand);
    }
}
