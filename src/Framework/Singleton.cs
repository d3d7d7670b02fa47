/*
 * Creates the single instance of T on first access to Instance and returns that same object
 * afterward.
 */
namespace Framework
{
    public class Singleton<T> where T : new()
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new T();
                }

                return _instance;
            }
        }
    }
}
