namespace TinyIoC
{
    /// <summary>
    /// Resolution actions used when an unregistered type is requested
    /// </summary>
    public enum UnregisteredResolutionActions
    {
        /// <summary>
        /// Attempt to resolve type, even if the type isn't registered.
        /// 
        /// Registered types/options will always take precedence.
        /// </summary>
        AttemptResolve,

        /// <summary>
        /// Fail resolution if type not explicitly registered
        /// </summary>
        Fail,

        /// <summary>
        /// Attempt to resolve unregistered interfaces and abstract types only
        /// </summary>
        GenericsOnly,
    }

    /// <summary>
    /// What to do when registering a duplicate implementation.
    /// </summary>
    public enum DuplicateImplementationActions
    {
        /// <summary>
        /// Replace the original registration with this one, disposing if option is possible.
        /// </summary>
        RegisterSingle = 0,

        /// <summary>
        /// Keep both original and replacement implementations, resolves will return all registered implementations.
        /// </summary>
        RegisterMultiple = 1,

        /// <summary>
        /// Fail.
        /// </summary>
        Fail = 2,
    }

    /// <summary>
    /// What method should be used when a named resolution fails
    /// </summary>
    public enum NamedResolutionFailureActions
    {
        ///<summary>
        /// Attempt to resolve an appropriate unnamed registration
        ///</summary>
        AttemptUnnamedResolution,

        /// <summary>
        /// Fail resolution
        /// </summary>
        Fail,
    }
}
