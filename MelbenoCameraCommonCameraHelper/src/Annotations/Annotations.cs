using System;

namespace Melbeno.CameraCommon.CameraHelper.Annotations
{
    /// <summary>
    /// Specifies which condition is checked by an assertion method or argument.
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>Marked argument should be evaluated to true.</summary>
        IS_TRUE,
        /// <summary>Marked argument should be evaluated to false.</summary>
        IS_FALSE,
        /// <summary>Marked argument should be evaluated to null value.</summary>
        IS_NULL,
        /// <summary>Marked argument should be evaluated to not null value.</summary>
        IS_NOT_NULL,
    }

    /// <summary>
    /// UpdatedContent includes ModifyExistingContent, so its value is 0x6.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        /// <summary>Method does not use or modify content of the collection.</summary>
        None = 0x0,
        /// <summary>Method only reads collection content, but doesn't modify it.</summary>
        Read = 0x1,
        /// <summary>Method can change content of the collection but does not add new elements.</summary>
        ModifyExistingContent = 0x2,
        /// <summary>Method can add new elements to the collection.</summary>
        UpdatedContent = 0x4 | ModifyExistingContent
    }

    /// <summary>
    /// Default combines the three lowest flags, giving 0x7.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>Access, assignment and fixed-signature instantiation together.</summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        /// <summary>Indicates implicit access to the entity.</summary>
        Access = 0x1,
        /// <summary>Indicates implicit assignment to the entity.</summary>
        Assign = 0x2,
        /// <summary>Indicates implicit instantiation of a type with fixed constructor signature. That means that only default constructor will be used.</summary>
        InstantiatedWithFixedConstructorSignature = 0x4,
        /// <summary>Indicates implicit instantiation of a type.</summary>
        InstantiatedNoFixedConstructorSignature = 0x8
    }

    /// <summary>
    /// Specify what is considered used implicitly.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Refers to Itself, which is declared after it. Both have the value 0x1.
        /// </summary>
        Default = Itself,
        Itself = 0x1,
        /// <summary>Members of entity marked with attribute are considered used.</summary>
        Members = 0x2,
        /// <summary>Entity marked with attribute and all its members considered used.</summary>
        WithMembers = Itself | Members
    }
}
