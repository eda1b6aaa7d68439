/// <summary>
/// Ingredient kinds; only None, with value 0, is declared.
/// </summary>
public enum Ingredients
{
    None = 0,
}
