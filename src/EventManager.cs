/// <summary>
/// The game's events: each is a public delegate that listeners add themselves to, and a method
/// that raises it when its thing happens.
/// </summary>
public class EventManager {

	public static EventManager manager = new EventManager();

	public delegate void BackButtonDelegate();
	public delegate void SimpleDelegate();

	/// <summary>Raised by the device's back button.</summary>
	public BackButtonDelegate onBackButtonClick;

	public SimpleDelegate levelFinishedInAnyWay;

	/// <summary>The real-money store has been removed (RealMoneyShop.closeRealMoneyStore).</summary>
	public SimpleDelegate realMoneyShopClosedDelegate;
	/// <summary>Raised by the store's result panel when it closes after a successful purchase.</summary>
	public SimpleDelegate realMoneyShopClosedWithNoPurchaseDelegate;

	public delegate void FloorAchiveDelegate(string level);

	/// <summary>A floor has been upgraded in the shop, to the given level (for the floor achievements).</summary>
	public FloorAchiveDelegate floorAchiveUpgraded;

	public void FloorAchiveUpgraded(string level) {
		if (floorAchiveUpgraded != null) {
			floorAchiveUpgraded(level);
		}
	}

	public void BackButtonClick() {
		if (onBackButtonClick != null) {
			onBackButtonClick();
		}
	}

	/// <summary>The level is left, won, lost or abandoned.</summary>
	public void LevelFinishedInAnyWay() {
		if (levelFinishedInAnyWay != null) {
			levelFinishedInAnyWay();
		}
	}

	public void RealMoneyShopClosed() {
		if (realMoneyShopClosedDelegate != null) {
			realMoneyShopClosedDelegate();
		}
	}

	public void RealMoneyShopClosedWithNoPurchase() {
		if (realMoneyShopClosedWithNoPurchaseDelegate != null) {
			realMoneyShopClosedWithNoPurchaseDelegate();
		}
	}

	// The battle's events.
	public delegate void AgentHealthDelegate(Agent agent, float newHealth, float change);
	public delegate void AgentDelegate(Agent agent);
	public delegate void AgentKilledDelegate(Agent agent, UnityEngine.Vector3 position);
	public delegate void FloatDelegate(float value);
	public delegate void StringDelegate(string value);
	public delegate void WaveCountdownDelegate(float time, string waveName);
	public delegate void FloorDelegate(Floor floor);
	public delegate void FloorUpgradedDelegate(Floor floor, Floor removedFloor);
	public delegate void PowerTutorialDelegate(bool clicked, bool ready);
	public delegate void CameraShakeDelegate(float magnitude, float duration);

	/// <summary>The hero's health changed: the hero, the new health and the change.</summary>
	public AgentHealthDelegate playerHealthChangedDelegate;
	/// <summary>The hero fell.</summary>
	public SimpleDelegate playerKilled;
	/// <summary>The base fell: the level is lost.</summary>
	public SimpleDelegate levelEnderReached;
	/// <summary>Every wave has been spawned and killed: the level is won.</summary>
	public SimpleDelegate allWavesKilled;
	/// <summary>The running power's cooldown message: its fill, and its icon.</summary>
	public FloatDelegate messageFillRate;
	public StringDelegate messageFillIcon;
	/// <summary>The lose and win screens have had their time.</summary>
	public SimpleDelegate defeatSequenceEnded;
	public SimpleDelegate victorySequenceEnded;
	/// <summary>A wave starts; before it, its countdown (seconds, wave name) starts.</summary>
	public SimpleDelegate waveStartedEvent;
	public WaveCountdownDelegate waveCountdownStartEvent;
	/// <summary>An enemy of a wave has appeared.</summary>
	public SimpleDelegate enemySpawnedDetectedDelegate;
	/// <summary>The revive menu closed with the hero revived, or not.</summary>
	public SimpleDelegate heroReviveSuccessDelegate;
	public SimpleDelegate heroReviveFailDelegate;
	/// <summary>A floor was built on the tower; a floor was replaced by its upgrade.</summary>
	public FloorDelegate floorAddedEvent;
	public FloorUpgradedDelegate floorUpgradedEvent;
	/// <summary>The base's health changed.</summary>
	public SimpleDelegate baseHealthChangedDelegate;
	/// <summary>No enemy is left near the roof.</summary>
	public SimpleDelegate roofClearedOfEnemiesDelegate;
	/// <summary>A power was used (clicked), or a power became ready.</summary>
	public PowerTutorialDelegate powerTutorialEvent;
	/// <summary>A footman was summoned.</summary>
	public SimpleDelegate summonFootmanDelegate;
	/// <summary>An enemy died, where it died.</summary>
	public AgentKilledDelegate enemyKilled;
	/// <summary>A sack trap dropped; raised directly by SackTrap, so it is never null.</summary>
	public SimpleDelegate sackTrapOnFire = delegate {};
	/// <summary>A tutorial bubble has appeared, or has gone.</summary>
	public SimpleDelegate tutorialStepStartedDelegate;
	public SimpleDelegate tutorialStepFinishedDelegate;
	/// <summary>A baron has arrived at the bottom of the tower.</summary>
	public AgentDelegate baronReachBottomOfTowerDelegate;
	/// <summary>Shake the camera (magnitude, seconds); zero stops a shake.</summary>
	public CameraShakeDelegate cameraShakeDelegate;

	public void PlayerHealthChanged(Agent player, float newHealth, float change) {
		if (playerHealthChangedDelegate != null) {
			playerHealthChangedDelegate(player, newHealth, change);
		}
	}

	public void PlayerKilled() {
		if (playerKilled != null) {
			playerKilled();
		}
	}

	public void LevelEnderReached() {
		if (levelEnderReached != null) {
			levelEnderReached();
		}
	}

	public void AllWavesKilled() {
		if (allWavesKilled != null) {
			allWavesKilled();
		}
	}

	public void MessageFillRate(float fillRate) {
		if (messageFillRate != null) {
			messageFillRate(fillRate);
		}
	}

	public void MessageFillIcon(string iconName) {
		if (messageFillIcon != null) {
			messageFillIcon(iconName);
		}
	}

	public void DefeatSequenceEnded() {
		if (defeatSequenceEnded != null) {
			defeatSequenceEnded();
		}
	}

	public void VictorySequenceEnded() {
		if (victorySequenceEnded != null) {
			victorySequenceEnded();
		}
	}

	/// <summary>The pending wave starts now.</summary>
	public void waveStarted() {
		if (waveStartedEvent != null) {
			waveStartedEvent();
		}
	}

	public void WaveCountdownStart(float time, string waveName) {
		if (waveCountdownStartEvent != null) {
			waveCountdownStartEvent(time, waveName);
		}
	}

	public void EnemySpawnDetected() {
		if (enemySpawnedDetectedDelegate != null) {
			enemySpawnedDetectedDelegate();
		}
	}

	public void HeroReviveSuccess() {
		if (heroReviveSuccessDelegate != null) {
			heroReviveSuccessDelegate();
		}
	}

	public void HeroReviveFail() {
		if (heroReviveFailDelegate != null) {
			heroReviveFailDelegate();
		}
	}

	public void FloorAdded(Floor floor) {
		if (floorAddedEvent != null) {
			floorAddedEvent(floor);
		}
	}

	public void FloorUpgraded(Floor floor, Floor removedFloor) {
		if (floorUpgradedEvent != null) {
			floorUpgradedEvent(floor, removedFloor);
		}
	}

	public void BaseHealthChanged() {
		if (baseHealthChangedDelegate != null) {
			baseHealthChangedDelegate();
		}
	}

	public void RoofClearedOfEnemies() {
		if (roofClearedOfEnemiesDelegate != null) {
			roofClearedOfEnemiesDelegate();
		}
	}

	public void powerTutorial(bool clicked, bool ready) {
		if (powerTutorialEvent != null) {
			powerTutorialEvent(clicked, ready);
		}
	}

	public void SummonFootman() {
		if (summonFootmanDelegate != null) {
			summonFootmanDelegate();
		}
	}

	public void EnemyKilled(Agent enemy, UnityEngine.Vector3 position) {
		if (enemyKilled != null) {
			enemyKilled(enemy, position);
		}
	}

	public void TutorialStepStarted() {
		if (tutorialStepStartedDelegate != null) {
			tutorialStepStartedDelegate();
		}
	}

	public void TutorialStepFinished() {
		if (tutorialStepFinishedDelegate != null) {
			tutorialStepFinishedDelegate();
		}
	}

	public void BaronReachBottomOfTower(Agent baron) {
		if (baronReachBottomOfTowerDelegate != null) {
			baronReachBottomOfTowerDelegate(baron);
		}
	}

	public void CameraShake(float magnitude, float duration) {
		if (cameraShakeDelegate != null) {
			cameraShakeDelegate(magnitude, duration);
		}
	}
}
