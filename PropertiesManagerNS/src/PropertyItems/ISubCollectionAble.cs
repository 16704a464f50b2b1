namespace PropertiesManagerNS.PropertyItems
{
    internal interface ISubCollectionAble
    { /// <summary>
      /// this does NOT guarantee to return uiObjects! ->  null if this does not work
      /// </summary>
      /// <returns></returns>
        PropertiesCollection getChoice();
    }
}
