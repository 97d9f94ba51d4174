using System;

namespace DecoderSetup.UI.Annotations
{
    /// <summary>
    /// UpdatedContent (0x6) includes the ModifyExistingContent bit (0x2) plus 0x4.
    /// </summary>
    [Flags]
    public enum CollectionAccessType
    {
        None = 0x0,
        Read = 0x1,

        ModifyExistingContent = 0x2,

        UpdatedContent = 0x6
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {        
        /// <summary>
        /// Default combines the next three flags into 7; C# allows an enum member to refer to
        /// members declared after it.
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8,
    } 

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default equals Itself (1); WithMembers is 3.
        /// </summary>
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Indicates possible assertion types
    /// </summary>
    public enum AssertionConditionType
    {
        /// <summary>
        /// Indicates that marked value must be true.
        /// </summary>
        IS_TRUE = 0,

        /// <summary>
        /// Indicates that marked value must be false.
        /// </summary>
        IS_FALSE = 1,

        /// <summary>
        /// Indicates that marked value must be null
        /// </summary>
        IS_NULL = 2,

        /// <summary>
        /// Indicates that marked value could not be null
        /// </summary>
        IS_NOT_NULL = 3,
    }

    /// <summary>
    /// Marks a method that raises PropertyChanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
    {
    }
}
