public interface IBaseInit
{
}
