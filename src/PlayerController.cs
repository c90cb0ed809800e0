using UnityEngine;


public class PlayerController : BaseController
{
    long maxHealthPoint = 10;
    long healthPoint = 10;

    public void SetMaxHealthPoint(long maxHealthPoint)
    {
        this.maxHealthPoint = maxHealthPoint;
        this.healthPoint = maxHealthPoint;
    }

    public long GetHealthPoint()
    {
        return healthPoint;
    }

    void OnTriggerEnter(Collider other)
    {
        var magicController = other.gameObject.GetComponent<MagicController>();
        if (magicController && !magicController.IsMine(gameObject))
        {
            // Health is clamped at zero so reported health never goes negative, unlike the
            // enemy's; both die at zero.
            healthPoint -= magicController.GetDamage();
            if (healthPoint < 0)
            {
                healthPoint = 0;
            }

            // 주인공 체력이 0이 되면 Death 애니메이션 실행
            if (healthPoint == 0)
            {
                GetComponent<Animator>().SetTrigger("Death");
                // OnDeath and OnUnderAttack use 0 for the player side and 1 for enemies.
                GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnDeath", 0, ""));
            }
            // 주인공 체력이 남아 있으면 React 애니메이션 실행
            else
            {
                GetComponent<Animator>().SetTrigger("React");
            }
            GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnUnderAttack", 0, ""));
        }
    }
}
