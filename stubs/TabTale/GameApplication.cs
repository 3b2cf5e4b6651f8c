// Stand-in for the TabTale SDK's GameApplication: the app's services (interstitials, rewarded ads,
// billing, app shelf) and the one registry that fills GameView [Inject] properties.
using System;
using System.Collections.Generic;
using TabTale.Publishing;

namespace TabTale {

	/// <summary>Where in the app a popup is asked for.</summary>
	public enum ApplicationLocation {
		Interstitial,
		RewardedAds,
		MoreApps,
	}

	/// <summary>A shown popup, as handed to a popup's result callback.</summary>
	public interface IModalHandle {
	}

	public class GameApplication {

		/// <summary>The SDK's services by the type they are injected as; one instance each.</summary>
		readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

		public static GameApplication Instance { get; private set; } = new GameApplication();

		/// <summary>For the host: a fresh SDK for a new run of the game.</summary>
		public static void Reset() {
			Instance = new GameApplication();
			RewardedAds.notReadyForTests = false;
			BillingService.answerPaidForTests = false;
			SignIns.failForTests = false;
		}

		GameApplication() {
			SocialServiceAuthenticateSignal authenticateSignal = new SocialServiceAuthenticateSignal();
			SocialSyncCompletedSignal socialSyncCompletedSignal = new SocialSyncCompletedSignal();
			services[typeof(SocialServiceAuthenticateSignal)] = authenticateSignal;
			services[typeof(SocialSyncCompletedSignal)] = socialSyncCompletedSignal;
			services[typeof(ISocialService)] = new SocialService(authenticateSignal);
			services[typeof(ISocialNetworkService)] = new SocialNetworkService(socialSyncCompletedSignal);
			services[typeof(BillingService)] = new BillingService();
			services[typeof(RewardedAds)] = new RewardedAds();
			LocationManager = new PopupsProvider("interstitial");
			AppShelf = new PopupsProvider("app shelf");
		}

		/// <summary>Shows interstitials.</summary>
		public IPopupsProvider LocationManager { get; }

		public IPopupsProvider AppShelf { get; }

		public RewardedAds RewardedAds {
			get { return (RewardedAds)Resolve(typeof(RewardedAds)); }
		}

		public BillingService BillingService {
			get { return (BillingService)Resolve(typeof(BillingService)); }
		}

		/// <summary>The registered service of a type; an unknown type is an error.</summary>
		public object Resolve(Type type) {
			if (!services.TryGetValue(type, out object service)) {
				throw new InvalidOperationException("TabTale: no service registered for [Inject] " + type.FullName);
			}
			return service;
		}
	}
}
