using UnityEngine;
using MoreMountains.CorgiEngine;

/// <summary>
/// AI ability: the character picks left or right at random when it starts and keeps walking that
/// way.
/// </summary>
public class AIWalkRandomInitialDir : CharacterAbility
{
    protected CharacterHorizontalMovement _characterHorizontalMovement;
    protected float _direction;

    protected override void Initialization()
    {
        base.Initialization();
        _characterHorizontalMovement = GetComponent<CharacterHorizontalMovement>();
        _direction = Random.value < 0.5f ? -1f : 1f;
    }

    public override void ProcessAbility()
    {
        base.ProcessAbility();
        if (!AbilityPermitted)
        {
            return;
        }
        _characterHorizontalMovement.SetHorizontalMove(_direction);
    }
}
