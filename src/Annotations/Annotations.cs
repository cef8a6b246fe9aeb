namespace Dk.Zentevia.Tax.SAPro.Annotations
{
    using System;
    using JetBrains.Annotations;

    /// <summary>
    ///     When applied to a target attribute, specifies a requirement for any type marked
    ///     with the target attribute to implement or inherit specific type or types.
    /// </summary>
    /// <example>
    ///     <code>
    /// [BaseTypeRequired(typeof(IComponent)] // Specify requirement
    /// public class ComponentAttribute : Attribute { }
    /// 
    /// [Component] // ComponentAttribute requires implementing IComponent interface
    /// public class MyComponent : IComponent { }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    [BaseTypeRequired(typeof(Attribute))]
    public sealed class BaseTypeRequiredAttribute : Attribute
    {
        /// <summary>
        /// These attributes have no runtime behavior in the code shown; they exist as metadata for
        /// static analysis. This one may be applied several times to an attribute class and names a
        /// type that the marked types must derive from.
        /// </summary>
        public BaseTypeRequiredAttribute([NotNull] Type baseType)
        {
            this.BaseType = baseType;
        }

        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        [NotNull] public Type BaseType { get; private set; }
    }

    /// <summary>
    /// Tells code analysis engine if the parameter is completely handled when the invoked method is on stack. 
    /// If the parameter is a delegate, indicates that delegate is executed while the method is executed. 
    /// If the parameter is an enumerable, indicates that it is enumerated while the method is executed.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter, Inherited = true)]
    public sealed class InstantHandleAttribute : Attribute
    {
    }

    /// <summary>
    ///     Indicates that the marked method builds string by format pattern and (optional) arguments. 
    ///     Parameter, which contains format string, should be given in constructor. The format string 
    ///     should be in <see cref="string.Format(IFormatProvider,string,object[])" />-like form
    /// </summary>
    /// <example>
    ///     <code>
    /// [StringFormatMethod("message")]
    /// public void ShowError(string message, params object[] args) { /* do something */ }
    /// 
    /// public void Foo() {
    ///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public sealed class StringFormatMethodAttribute : Attribute
    {
        /// <summary>
        /// Names the parameter holding the format string, for example "message" in the example
        /// above.
        /// </summary>
        public StringFormatMethodAttribute(string formatParameterName)
        {
            this.FormatParameterName = formatParameterName;
        }

        /// <summary>
        /// Set only through the constructor.
        /// </summary>
        public string FormatParameterName { get; private set; }
    }

    /// <summary>
    /// Indicates that the function argument should be string literal and match one
    /// of the parameters of the caller function. For example, ReSharper annotates
    /// the parameter of <see cref="System.ArgumentNullException"/>.
    /// </summary>
    /// <example>
    /// <code>
    /// public void Foo(string param) {
    ///   if (param == null)
    ///     throw new ArgumentNullException("par"); // Warning: Cannot resolve symbol
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Parameter, AllowMultiple = false, Inherited = true)]
    public sealed class InvokerParameterNameAttribute : Attribute
    {
    }

    /// <summary>
    ///     Indicates whether the marked element should be localized or not.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class LocalizationRequiredAttribute : Attribute
    {
        /// <summary>
        /// The parameterless form means localization is required.
        /// </summary>
        public LocalizationRequiredAttribute() : this(true)
        {
        }

        /// <summary>
        /// false marks the element as one that should not be localized.
        /// </summary>
        public LocalizationRequiredAttribute(bool required)
        {
            this.Required = required;
        }

        public bool Required { get; private set; }
    }

    /// <summary>
    ///     Indicates that the function is known to pure (has no side effects). 
    ///     The result of such functions are always used, or the compiler gives a warning.
    /// </summary>
    /// <example>
    ///     <code>
    /// [Pure] int Multiply(int x, int y) { return x * y; }
    /// 
    /// void M() {
    ///   Multiply(123, 42); // Waring: Return value of pure method is not used
    /// }
    /// </code>
    /// </example>
    [AttributeUsage(AttributeTargets.Method, Inherited = true)]
    public sealed class PureAttribute : Attribute
    {
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// The argument is not stored, but it stays in the attribute metadata, where tools can
        /// still read it. The same applies to the constructors below.
        /// </summary>
        public AspMvcAreaMasterLocationFormatAttribute(string format)
        {

        }
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Argument discarded here as well; only the metadata carries it.
        /// </summary>
        public AspMvcAreaPartialViewLocationFormatAttribute(string format)
        {

        }
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcAreaViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Argument discarded here as well; only the metadata carries it.
        /// </summary>
        public AspMvcAreaViewLocationFormatAttribute(string format)
        {

        }
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcMasterLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Argument discarded here as well; only the metadata carries it.
        /// </summary>
        public AspMvcMasterLocationFormatAttribute(string format)
        {

        }
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcPartialViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Argument discarded here as well; only the metadata carries it.
        /// </summary>
        public AspMvcPartialViewLocationFormatAttribute(string format)
        {

        }
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class AspMvcViewLocationFormatAttribute : Attribute
    {
        /// <summary>
        /// Argument discarded here as well; only the metadata carries it.
        /// </summary>
        public AspMvcViewLocationFormatAttribute(string format)
        {

        }
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcMasterAttribute : Attribute
    {
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that the marked parameter is a model type for
    /// a view. It is used to detect missed QuickInfo-like features for the properties 
    /// passed through routes. Model type is one of the action method parameters.
    /// </summary>
    /// <remarks>
    /// Can be useful for extending partial view helper methods.
    /// </remarks>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcModelTypeAttribute : Attribute
    {
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
    public sealed class AspMvcPartialViewAttribute : PathReferenceAttribute
    {
    }

    /// <summary>ASP.NET MVC attribute.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public sealed class AspMvcSupressViewErrorAttribute : Attribute
    {
    }

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that the parameter is an MVC display template.
    /// When applied on the controller method, it is resolved as the display template.
    /// When applied on the model type parameter, it indicates template for this model type.
    /// When applied on the text property of 
    /// <c>System.Web.Mvc.HtmlHelper.DisplayFor(this HtmlHelper htmlHelper, String expression, String templateName)</c>
    /// method argument, it is applied to the model type which is expected by the display template.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class AspMvcDisplayTemplateAttribute : Attribute
    {
    }

    /// <summary>
    ///   Base of the attributes that mark a parameter as a path to a view or template.
    /// </summary>
    public class PathReferenceAttribute : Attribute
    {
    }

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
