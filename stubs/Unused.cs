// Stand-ins for Unity's scene management and for DOTween: the garage imports them and calls nothing.
namespace UnityEngine.SceneManagement { }
namespace DG.Tweening { }
