// Stand-in for the publisher's sign-in and billing SDK (BribevelPlus.Unity.PPPlugController):
// a guest or Facebook sign-in answers as signed in, with a member id made from the provider and its
// user id; an in-app purchase answers unpaid, unless a test has called SetTestPurchasePaid.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BribevelPlus.Unity
{
	public class PPPlugController
	{
		static PPPlugController sInstance;
		static bool sTestPurchasePaid;

		public static PPPlugController Instance
		{
			get { return sInstance ?? (sInstance = new PPPlugController()); }
		}

		public string aMemberId { get; private set; }

		public void SetAdvertisePolicyLocal(bool a, bool b)
		{
			Debug.Log("[PPPlug] advertise policy " + a + ", " + b);
		}

		// pProvider is "GUEST" or "FACEBOOK"; pCallback gets (signed in, member id).
		public void Login(string pProvider, string pProviderUserId, Action<bool, string> pCallback)
		{
			if (pProvider != "GUEST" && pProvider != "FACEBOOK") {
				pCallback(false, null);
				return;
			}
			var lHash = SHA256.HashData(Encoding.UTF8.GetBytes(pProvider + "/" + pProviderUserId));
			aMemberId = (BitConverter.ToUInt64(lHash, 0) % 10000000000UL).ToString("D10");
			Debug.Log("[PPPlug] signed in by " + pProvider + " as " + aMemberId);
			pCallback(true, aMemberId);
		}

		public void Logout()
		{
			aMemberId = null;
		}

		// pCallback gets (paid, transaction id, pay id).
		public void Purchase(string pProductId, string pPayload, Action<bool, string, string> pCallback)
		{
			if (!sTestPurchasePaid) {
				Debug.Log("[PPPlug] purchase of " + pProductId + " not paid");
				pCallback(false, null, null);
				return;
			}
			pCallback(true, Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N"));
		}

		// Only a test calls this.
		public static void SetTestPurchasePaid(bool pPaid)
		{
			sTestPurchasePaid = pPaid;
		}
	}
}
