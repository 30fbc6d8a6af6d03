/*
 * Holds the player's coffee and cups counts in static fields, which UpdateValues refreshes from
 * Server for the current profile. Each reply is cast and stored through a property setter, which
 * then calls the matching change delegate if one is set.
 */
using UnityEngine;

public class CurrencyManager
{
	
	public static bool didInit { get; protected set; }
	
	protected static int _coffee;
	public static int coffee
	{
		get { return _coffee; }
		protected set {
			_coffee = value;
			if (coffeeChangedDelegate != null)
				coffeeChangedDelegate(new LongValueArgs(_coffee));
		}
	}
	protected static int _cups;
	public static int cups
	{
		get { return _cups; }
		protected set {
			_cups = value;
			if (cupsChangedDelegate != null)
				cupsChangedDelegate(new LongValueArgs(_cups));
		}
	}

	public static ValueChangedCallback coffeeChangedDelegate;
	public static ValueChangedCallback cupsChangedDelegate;

	public static void UpdateValues()
	{
		Server.instance.GetCoffee(ProfileDatabase.GetProfileId(), OnCoffeeUpdated);
		Server.instance.GetCups(ProfileDatabase.GetProfileId(), OnCupsUpdated);
	}

	protected static void OnCoffeeUpdated(NetworkEventArgs a)
	{
		LongValueArgs e = a as LongValueArgs;
		if(e != null)
		{
			coffee = (int)e.val;
		}
	}

	protected static void OnCupsUpdated(NetworkEventArgs a)
	{
		// This is set before the type check, so even a malformed cups reply marks the values as
		// initialised.
		didInit = true;
		LongValueArgs e = a as LongValueArgs;
		if(e != null)
		{
			cups = (int)e.val;
		}
	}




}
