/*
 * Load mode constants; ResManager.Load defaults to Asynchronize, whose value is 2.
 */
namespace Framework
{
    public class ResLoadType
    {
        public const int Synchronize = 1;
        public const int Asynchronize = 2;
    }
}
