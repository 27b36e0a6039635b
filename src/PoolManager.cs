/*
 * Plays pooled particle copies. UseParticle takes the first inactive copy with the id from pool,
 * or instantiates the object Database gives for that id, keeps it across scene loads and adds it
 * to pool. The copy is moved and shown, and a coroutine hides it again after playTime seconds,
 * which makes it reusable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays particles from Database.particles, reusing inactive copies of the same id.
/// </summary>
public class PoolManager : Singleton<PoolManager>
{
    public List<PoolObject> pool = new List<PoolObject>();
    public float playTime = 1f;

    protected override void UponAwake() { }
    protected override void UponDestroy() { }

    public void UseParticle(int id, Vector3 position)
    {
        // The p check skips entries whose objects were destroyed.
        PoolObject particle = pool.Find(p => p && p.id == id && !p.gameObject.activeSelf);
        if (particle == null)
        {
            GameObject go = Instantiate(Database.Instance.GetParticle(id));
            go.SetActive(false);
            DontDestroyOnLoad(go);
            particle = go.AddComponent<PoolObject>();
            particle.Init(id);
            pool.Add(particle);
        }

        particle.transform.position = position;
        particle.gameObject.SetActive(true);
        StartCoroutine(ReturnToPool(particle));
    }

    private IEnumerator ReturnToPool(PoolObject particle)
    {
        yield return new WaitForSeconds(playTime);
        particle.gameObject.SetActive(false);
    }
}
