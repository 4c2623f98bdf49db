using UnityEngine;

/// <summary>
/// Cycles CHARGED to ACTIVE to RECHARGING and back; global variable 2 is 1 only while ACTIVE.
/// </summary>
public class MarcoArmsPower : MonoBehaviour
{
	private const float 			_POWER_DURATION = 10.0f;
	private const float 			_RECHARGE_TIME = 10.0f;

	private enum EPOWER_STATE
	{
		CHARGED,
		ACTIVE,
		RECHARGING
	}

	private EPOWER_STATE 		_powerState;
	private float 				_currentRechargeTime;
	private float 				_powerTimeLeft;

	private void Awake()
	{
		_powerState = EPOWER_STATE.CHARGED;
	}

	private void Update()
	{
		switch (_powerState)
		{
			// With 10 s duration, expiry is seen on the first frame after the time left reaches
			// zero or below.
			case EPOWER_STATE.ACTIVE:
				//waiting for power to expire
				if (_powerTimeLeft > 0.0f)
				{
					//decrement power time left
					_powerTimeLeft -= Time.deltaTime;
				}
				else 
				{
					//power has expired
					AC.KickStarter.runtimeVariables.globalVars[2].SetValue(0, AC.SetVarMethod.SetValue);
					_powerTimeLeft = 0.0f;
					_powerState = EPOWER_STATE.RECHARGING;
				}
				break;
			// The check is <=, so recharging ends on the first frame after more than 10 s has
			// accumulated; the counter is then zeroed for the next cycle.
			case EPOWER_STATE.RECHARGING:
				//waiting for recharge
				if (_currentRechargeTime <= _RECHARGE_TIME)
				{
					//count the recharge time
					_currentRechargeTime += Time.deltaTime;
				}
				else 
				{
					//recharge has completed
					_currentRechargeTime = 0.0f;
					_powerState = EPOWER_STATE.CHARGED;
				}
				break;
		}
	}

	public void ActivatePower()
	{
		//if power is not charged, return
		if (_powerState != EPOWER_STATE.CHARGED)
		{
			// Calls while active or recharging are ignored, so the power cannot be extended or
			// restarted early.
			return;
		}

		//power is charged

		//notify that the power is now active
		AC.KickStarter.runtimeVariables.globalVars[2].SetValue(1, AC.SetVarMethod.SetValue);
		//set state to active
		_powerState = EPOWER_STATE.ACTIVE;
		//reset time left
		_powerTimeLeft = _POWER_DURATION;
	}
}
