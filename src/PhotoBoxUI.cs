using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The lobby side where the player sets a name and takes a photo (ScreenCapturer). Done uploads a
/// new photo and hands name and picture URL to GameController.OnPlayerDataChanged, which registers a
/// new player or updates the profile.
/// </summary>
public class PhotoBoxUI : BoxUI
{
	public ScreenCapturer capturer;
	public InputField nameInput;
	public float photoWidth = 256f;

	protected bool photoTaken;
	protected bool isSaving;

	public override void Init(LobbyUI box)
	{
		base.Init(box);
		capturer.takePictureCallback = OnPictureTaken;
	}

	public override void OnSideLoaded()
	{
		base.OnSideLoaded();

		photoTaken = false;
		long profileId = ProfileDatabase.GetProfileId();
		if (ProfileDatabase.HasProfileData(profileId))
		{
			ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(profileId);
			nameInput.text = entry.name;
			capturer.SetPreview(entry.sprite, entry.spriteUrl);
		}
	}

	/// <summary>
	/// A new player stays here until registered.
	/// </summary>
	public override bool CanLeave()
	{
		return !isSaving && ProfileDatabase.GetProfileId() != -1;
	}

	public void OnPictureTaken(string path)
	{
		photoTaken = true;
	}

	public void OnDonePressed()
	{
		isSaving = true;
		string playerName = nameInput.text;

		if (photoTaken)
		{
			ImageManager.UploadImage(capturer.snap, photoWidth, (string url) =>
			{
				EventManager.OnEvent(GameEvent.PhotoChanged);
				SavePlayerData(playerName, url);
			});
		}
		else
		{
			// The picture shown before, if any, stays.
			SavePlayerData(playerName, capturer.imagePath);
		}
	}

	protected void SavePlayerData(string playerName, string url)
	{
		bool registering = box.gameController.profileId == -1;
		ProfileDatabaseEntry entry = ProfileDatabase.GetProfileEntry(box.gameController.profileId);
		if (entry != null && entry.name != playerName)
		{
			EventManager.OnEvent(GameEvent.NameChanged);
		}
		box.gameController.OnPlayerDataChanged(playerName, url);

		// A registration ends in OnRegistrationSuccess or OnRegistrationFailed.
		if (!registering)
		{
			isSaving = false;
			box.OnBackPressed();
		}
	}

	public void OnRegistrationSuccess()
	{
		isSaving = false;
		box.OnBackPressed();
	}

	public void OnRegistrationFailed()
	{
		isSaving = false;
		box.gameController.popupMessage.Show(GoatMessageType.RegistrationFailed, null);
	}
}
