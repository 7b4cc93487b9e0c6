namespace Selvinex.Common
{
    /// <summary>
    /// A target that shows localized texts and renews them when Localizer changes the culture.
    /// </summary>
    public interface ILocalizable
    {
        void OnCultureChange();
    }
}
