// Stand-in for the UnityPooler package: the poolable interface alone.
namespace UnityPooler
{
    public interface IGameObjectPoolable
    {
        void OnObjectCreated();
        void OnObjectReused();
    }
}
