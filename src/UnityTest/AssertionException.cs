/*
 * Uses the failure message from the assertion's action as the exception text.
 */
using System;

namespace UnityTest
{
	public class AssertionException : Exception
	{
		public AssertionException(AssertionComponent assertion) : base(assertion.Action.GetFailureMessage()) {}
	}
}
