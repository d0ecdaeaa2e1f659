/// <summary>
/// Holds one ErrorMessages value under an error property.
/// </summary>
public class ErrorLog 
{
      public ErrorLog(){}
      public ErrorMessages error { get; set; }
 
}
