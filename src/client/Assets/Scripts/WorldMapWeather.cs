using UnityEngine;

// The world map's ambient weather and birds. The birds are this object's children; KillBirds removes
// those near a point (the dragon's attack scatters them).
public class WorldMapWeather : MonoBehaviour
{
    public float KillRadius = 1000f;

    public void KillBirds(Vector3 position)
    {
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            Transform bird = transform.GetChild(i);
            if (Vector3.Distance(bird.position, position) <= KillRadius)
            {
                Destroy(bird.gameObject);
            }
        }
    }
}
