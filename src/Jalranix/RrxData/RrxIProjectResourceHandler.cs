namespace Jalranix.RrxData {
  /// <summary>Interface to reset the project based project resource back to the resource found in the base project.</summary>
  public interface RrxIProjectResourceHandler {
    /// <summary>
    /// Reverts the project resource to the one held in the base project.
    /// </summary>
    RrxEnums.ResultStatus resetProjectResource ();
    RrxEnums.ResultStatus setCultureToProjectResource (RrxEnums.Culture culture);
  };
};
