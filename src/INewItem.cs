// Something the player has just received, shown by NewItemsController in a "new item" window.
public interface INewItem
{
}
