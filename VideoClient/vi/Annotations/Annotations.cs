/*
 * Declares attribute classes whose only logic is keeping their constructor arguments in properties
 * that cannot be reassigned from outside; MacroAttribute is the exception, with freely settable
 * properties. None of them reads or acts on the values it holds, so any effect comes from code or
 * tooling that inspects them. The AttributeUsage on each class fixes where it may be placed and
 * whether it may repeat on one target.
 */
using System;

namespace vi.Annotations
{
  [AttributeUsage(
    AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
  public sealed class StringFormatMethodAttribute : Attribute
  {
    /// <summary>
    /// Keeps only the name of the parameter, not its value; nothing here checks that a parameter
    /// with this name exists on the annotated member.
    /// </summary>
    public StringFormatMethodAttribute([NotNull] string formatParameterName)
    {
      FormatParameterName = formatParameterName;
    }

    [NotNull] public string FormatParameterName { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, AllowMultiple = true)]
  public sealed class ValueProviderAttribute : Attribute
  {
    public ValueProviderAttribute([NotNull] string name)
    {
      Name = name;
    }

    [NotNull] public string Name { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InvokerParameterNameAttribute : Attribute
  {
    public InvokerParameterNameAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
  {
    public NotifyPropertyChangedInvocatorAttribute()
    {
    }

    /// <summary>
    /// The parameterless constructor above leaves ParameterName null, which is why the property is
    /// CanBeNull even though this argument is NotNull.
    /// </summary>
    public NotifyPropertyChangedInvocatorAttribute([NotNull] string parameterName)
    {
      ParameterName = parameterName;
    }

    [CanBeNull] public string ParameterName { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
  public sealed class ContractAnnotationAttribute : Attribute
  {
    /// <summary>
    /// Chains to the two-argument constructor, so ForceFullStates is false unless it is asked for.
    /// </summary>
    public ContractAnnotationAttribute([NotNull] string contract)
      : this(contract, false)
    {
    }

    public ContractAnnotationAttribute([NotNull] string contract, bool forceFullStates)
    {
      Contract = contract;
      ForceFullStates = forceFullStates;
    }

    [NotNull] public string Contract { get; private set; }

    public bool ForceFullStates { get; private set; }
  }

  [AttributeUsage(AttributeTargets.All)]
  public sealed class LocalizationRequiredAttribute : Attribute
  {
    /// <summary>
    /// With no argument, Required defaults to true through the chained constructor.
    /// </summary>
    public LocalizationRequiredAttribute()
      : this(true)
    {
    }

    public LocalizationRequiredAttribute(bool required)
    {
      Required = required;
    }

    public bool Required { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Interface)]
  public sealed class CannotApplyEqualityOperatorAttribute : Attribute
  {
    public CannotApplyEqualityOperatorAttribute()
    {
    }
  }

  /// <summary>
  /// The class is applied to itself with typeof(Attribute), so BaseTypeRequired is expected only on
  /// types derived from Attribute. AllowMultiple lets it name several base types.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true),
   BaseTypeRequired(typeof (Attribute))]
  public sealed class BaseTypeRequiredAttribute : Attribute
  {
    public BaseTypeRequiredAttribute([NotNull] Type baseType)
    {
      BaseType = baseType;
    }

    [NotNull] public Type BaseType { get; private set; }
  }

  /// <summary>
  /// It has no AttributeUsage of its own, so the language defaults apply: any target, one instance
  /// per target, inherited by derived types.
  /// </summary>
  [MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
  public sealed class PublicAPIAttribute : Attribute
  {
    public PublicAPIAttribute()
    {
    }

    public PublicAPIAttribute([NotNull] string comment)
    {
      Comment = comment;
    }

    [CanBeNull] public string Comment { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class InstantHandleAttribute : Attribute
  {
    public InstantHandleAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class PureAttribute : Attribute
  {
    public PureAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class MustUseReturnValueAttribute : Attribute
  {
    public MustUseReturnValueAttribute()
    {
    }

    public MustUseReturnValueAttribute([NotNull] string justification)
    {
      Justification = justification;
    }

    [CanBeNull] public string Justification { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class PathReferenceAttribute : Attribute
  {
    public PathReferenceAttribute()
    {
    }

    /// <summary>
    /// The base path argument is itself marked with PathReference, the attribute being declared
    /// here.
    /// </summary>
    public PathReferenceAttribute([NotNull, PathReference] string basePath)
    {
      BasePath = basePath;
    }

    [CanBeNull] public string BasePath { get; private set; }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class SourceTemplateAttribute : Attribute
  {
    public SourceTemplateAttribute()
    {
    }
  }

  /// <summary>
  /// Unlike the other classes, these properties are public and settable and are filled through
  /// named arguments. Editable stays 0 and the strings stay null unless they are set.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, AllowMultiple = true)]
  public sealed class MacroAttribute : Attribute
  {
    [CanBeNull] public string Expression { get; set; }

    public int Editable { get; set; }

    [CanBeNull] public string Target { get; set; }
  }
}
