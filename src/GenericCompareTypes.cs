/// <summary>
/// Member kinds a comparison can cover; Both is zero, the default value.
/// </summary>
public enum GenericCompareTypes
{
    Both = 0,
    FieldOnly = 1,
    PropertyOnly = 2
}
