namespace WelraBex.Common;

/// <summary>
/// Picture categories of the Graphics table that Galteza.Data's ImageCategories (2 to 9, 32000)
/// does not list: Exchange holds the users' own pictures, set in security administration.
/// </summary>
public enum ImageCategory : short
{
    Exchange = 1
}
