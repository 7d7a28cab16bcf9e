namespace DortaTor.Csa.Evaluation.Chips.Interfaces;
/// <summary>
/// Looks up the FPGA image file for a given controller and component pair. Both methods report a
/// missing match without throwing: TryGetImagePath returns false, GetImagePath returns null. A
/// non-null path names an image that can be downloaded into that controller, so callers should
/// check for null before loading it.
/// </summary>
public interface IFpgaImageProvider {
    /// <summary>
    /// Try to retrieves the image file path for the model represented by the specified component ID. 
    /// </summary>
    /// <param name="controllerId">The target controller ID.</param>
    /// <param name="componentId">The target component ID.</param>
    /// <param name="imagePath">Receives the file path for an FPGA image file that can be downloaded into the controller identified by 
    /// controllerId or null if no such match is found.</param>
    /// <returns>True if imagePath was set to the name of an FPGA image file or false if no image could be found for the specified model 
    /// and controller.</returns>
    bool TryGetImagePath(
        string controllerId,
        string componentId,
        out string? imagePath
    );

    /// <summary>
    /// Retrieves the image file path for the model represented by the specified component ID. 
    /// </summary>
    /// <param name="controllerId">The target controller ID.</param>
    /// <param name="componentId">The target component ID.</param>
    /// <returns>The file path for an FPGA image file that can be downloaded into the controller identified by 
    /// controllerId or null if no such match is found.</returns>
    string? GetImagePath(
        string controllerId,
        string componentId
    );
}
