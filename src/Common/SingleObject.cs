namespace Dk.Zentevia.Tax.Common
{
    /// <summary>
    /// Holds at most one instance; Instance is default(T) until set.
    /// </summary>
    public class SingleObject<T>
    {
        public T Instance { get; private set; }
        public bool IsSet { get; private set; }

        public void SetInstance(T instance)
        {
            Instance = instance;
            IsSet = true;
        }

        public void Clear()
        {
            Instance = default(T);
            IsSet = false;
        }
    }
}
