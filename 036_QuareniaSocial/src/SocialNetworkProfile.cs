namespace Quarenia.Social {
  
  /// <summary>
  /// A user of a social network; fields the network did not return stay null.
  /// </summary>
  public class SocialNetworkProfile {
    
    public string Name { get; set; }
    
    public string Email { get; set; }
    
    public string ImageUrl { get; set; }
    
    public string Id { get; set; }
    
  }
  
}
