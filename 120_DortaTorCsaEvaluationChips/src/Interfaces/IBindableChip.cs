namespace DortaTor.Csa.Evaluation.Chips.Interfaces {
    /// <summary>
    /// Provides abilty to bind two chips to allow data exchange or other operations.
    /// </summary>
    public interface IBindableChip {

        /// <summary>
        /// Links this chip with another so the two can exchange data or work together.
        /// </summary>
        void Bind(ChipBase other);

        void RefreshBindings();
    }
}
