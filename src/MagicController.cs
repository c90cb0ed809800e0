/*
 * Carries one spell projectile's damage, owner, impact effect and destroy delay. SetData must run
 * before any collision, because OnTriggerEnter reads owner and impactPrefab. SetData plays a
 * launch sound chosen from the prefab and animation names. On a hit with an object tagged
 * differently from the owner, it freezes the projectile, spawns the impact effect with a matching
 * sound, and schedules both for destruction. Damage receivers read GetDamage, IsLastAttack and
 * IsMine.
 */
using UnityEngine;


public class MagicController : MonoBehaviour
{
    /// <summary>
    /// Defaults to 1 until SetData overwrites it.
    /// </summary>
    long damage = 1;
    GameObject impactPrefab;
    bool lastAttack;
    GameObject owner;
    float delay;

    /// <summary>
    /// 마법 정보를 설정한다
    /// </summary>
    /// <param name="attackPrefab">BoltProjectile01~BoltProjectile06</param>
    /// <param name="attackAnimation">Attack01~Attack06</param>
    /// <param name="impactPrefab">BoltImpact01~BoltImpact06</param>
    /// <param name="damage">피해량</param>
    /// <param name="lastAttack">마지막 공격 유무</param>
    /// <param name="owner">마법 사용자</param>
    public void SetData(string attackPrefab, string attackAnimation, GameObject impactPrefab, long damage, bool lastAttack, GameObject owner)
    {
        this.impactPrefab = impactPrefab;
        this.damage = damage;
        this.lastAttack = lastAttack;
        this.owner = owner;

        // 기술 타입에 따른 마법 투사체에 맞는 사운드 재생
        var audioClipKey = AudioClipKey.None;
        // The first matching substring wins; the attack prefab name is checked before the
        // animation name, so Throw only applies when no element matched, and anything else leaves
        // None and plays nothing.
        if (attackPrefab.Contains("FireProjectile"))
        {
            audioClipKey = AudioClipKey.FireProjectile;
        }
        else if (attackPrefab.Contains("FrostProjectile"))
        {
            audioClipKey = AudioClipKey.FrostProjectile;
        }
        else if (attackPrefab.Contains("WaterProjectile"))
        {
            audioClipKey = AudioClipKey.WaterProjectile;
        }
        else if (attackPrefab.Contains("ArcaneProjectile"))
        {
            audioClipKey = AudioClipKey.ArcaneProjectile;
        }
        else if (attackPrefab.Contains("LifeProjectile"))
        {
            audioClipKey = AudioClipKey.LifeProjectile;
        }
        else if (attackPrefab.Contains("EarthProjectile"))
        {
            audioClipKey = AudioClipKey.EarthProjectile;
        }
        else if (attackAnimation.Contains("Throw"))
        {
            audioClipKey = AudioClipKey.ThrowProjectile;
        }

        if (audioClipKey != AudioClipKey.None)
        {
            SoundManager.Instance.Play(audioClipKey, gameObject);
        }
    }

    /// <summary>
    /// If this is never called, delay stays 0 and the projectile is destroyed right after impact.
    /// </summary>
    public void SetAdditionalData(float delay)
    {
        this.delay = delay;
    }

    public long GetDamage()
    {
        return this.damage;
    }

    public bool IsLastAttack()
    {
        return this.lastAttack;
    }

    public bool IsMine(GameObject other)
    {
        // Matching is by tag, not identity, so any object sharing the owner's tag counts as the
        // owner's side.
        return other.CompareTag(owner.tag);
    }

    void OnTriggerEnter(Collider other)
    {
        // Same-tag contacts pass straight through without spawning an impact.
        if (other.CompareTag(owner.tag))
        {
            return;
        }

        // Removing the Rigidbody stops the projectile moving while it waits out the delay before
        // being destroyed, and turning its collider off keeps it from hitting anything else.
        Destroy(GetComponent<Rigidbody>());
        GetComponent<Collider>().enabled = false;

        // The impact spawns at the projectile's position and rotation at the moment of contact.
        var impactObject = Instantiate(impactPrefab, transform.position, transform.rotation);
        // 기술 타입에 따른 마법 충돌 효과에 맞는 사운드 재생
        var audioClipKey = AudioClipKey.None;
        // The spawned object's name includes the prefab's name, so the impact sound is chosen from
        // the prefab name, and any name without an element falls back to ThrowImpact.
        if (impactObject.name.Contains("FireImpact"))
        {
            audioClipKey = AudioClipKey.FireImpact;
        }
        else if (impactObject.name.Contains("FrostImpact"))
        {
            audioClipKey = AudioClipKey.FrostImpact;
        }
        else if (impactObject.name.Contains("WaterImpact"))
        {
            audioClipKey = AudioClipKey.WaterImpact;
        }
        else if (impactObject.name.Contains("ArcaneImpact"))
        {
            audioClipKey = AudioClipKey.ArcaneImpact;
        }
        else if (impactObject.name.Contains("LifeImpact"))
        {
            audioClipKey = AudioClipKey.LifeImpact;
        }
        else if (impactObject.name.Contains("EarthImpact"))
        {
            audioClipKey = AudioClipKey.EarthImpact;
        }
        else
        {
            audioClipKey = AudioClipKey.ThrowImpact;
        }

        if (audioClipKey != AudioClipKey.None)
        {
            SoundManager.Instance.Play(audioClipKey, impactObject);
        }

        // The impact effect outlives the projectile by one second.
        Destroy(impactObject, delay + 1f);
        Destroy(gameObject, delay);
    }
}
