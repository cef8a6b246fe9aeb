using System;

namespace Dk.Zentevia.Tax.SAPro.Annotations
{
  #region ASP.NET related attributes

  /// <summary>
  ///   ASP.NET MVC attribute: a method or parameter annotated with this attribute will be treated as
  ///   the Html view path.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
  public sealed class AspMvcViewAttribute : PathReferenceAttribute
  {
  }

  /// <summary>
  ///   Razor attribute. Indicates that a parameter is a markup template.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcTemplateAttribute : Attribute
  {
  }

  /// <summary>
  ///   Razor attribute. Indicates that a parameter is a Razor editor template.
  /// </summary>
  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class AspMvcEditorTemplateAttribute : Attribute
  {
  }

  /// <summary>
  ///   ASP.NET MVC attribute: parameter annotated with this attribute will be treated as an Action name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
  public sealed class AspMvcActionSelectorAttribute : Attribute
  {
  }

  /// <summary>
  ///   HTML attribute: marks a member whose value is used as HTML element attributes.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = true)]
  public sealed class HtmlElementAttributesAttribute : Attribute
  {
    /// <summary>
    /// Lets the attribute be applied bare, without a name.
    /// </summary>
    public HtmlElementAttributesAttribute()
    {
    }

    public HtmlElementAttributesAttribute([NotNull] string name)
    {
      Name = name;
    }

    [NotNull]
    public string Name { get; private set; }
  }

  /// <summary>
  /// AllowMultiple is left at its default of false, so a member can carry this attribute at most
  /// once.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter, Inherited = true)]
  public sealed class HtmlAttributeValueAttribute : Attribute
  {
    /// <summary>
    /// There is no parameterless constructor, so every use of this attribute must give a name.
    /// </summary>
    public HtmlAttributeValueAttribute([NotNull] string name)
    {
      Name = name;
    }

    /// <summary>
    /// The setter is private, so Name can only be set through the constructor argument. Attribute
    /// named arguments need a public setter.
    /// </summary>
    [NotNull]
    public string Name { get; private set; }
  }

  /// <summary>
  ///   Razor attribute. Indicates that a parameter is a razor section. 
  /// </summary>
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute
  {
  }

  #endregion
}
