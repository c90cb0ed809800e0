using UnityEngine;


public class EnemyController : BaseController
{
    long maxHealthPoint = 10;
    long healthPoint = 10;

    public void SetMaxHealthPoint(long maxHealthPoint)
    {
        this.maxHealthPoint = maxHealthPoint;
        this.healthPoint = maxHealthPoint;
    }

    public void SetHealthPoint(long healthPoint)
    {
        this.healthPoint = healthPoint;
    }

    public long GetHealthPoint()
    {
        return this.healthPoint;
    }

    void OnTriggerEnter(Collider other)
    {
        var magicController = other.gameObject.GetComponent<MagicController>();
        if (magicController && !magicController.IsMine(gameObject))
        {
            // Health is not clamped here, so it can go negative after a hit; 0 or below is death.
            healthPoint -= magicController.GetDamage();
            // Enemy 체력이 0이 되면 Death 애니메이션 실행
            if (magicController.IsLastAttack() || healthPoint <= 0)
            {
                GetComponent<Animator>().SetTrigger("Death");
                GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnDeath", 1, ""));
            }
            // Enemy 체력이 남아 있으면 React 애니메이션 실행
            else
            {
                GetComponent<Animator>().SetTrigger("React");
            }
            // OnUnderAttack fires after every hit, including the killing one, with 1 marking the
            // enemy side.
            GameEventManager.Instance.TriggerEvent(new CommandGameEvent("OnUnderAttack", 1, ""));
        }
    }
}
