using System;
using PeldeLia;
using PeldeLia.Languages;
using PeldeLia.Utilities;
using LordaNo.Animation;
using LordaNo.AudioVideo;
using LordaNo.Controls;

namespace DalraNia.Forms
{
	/// <summary>
	/// Shows a library sound's wave and plays it; the button plays and stops, and closing the
	/// dialog stops the sound.
	/// </summary>
	internal class SoundForm : HCForm
	{
		private static SoundForm MyForm;
		private SoundItem MySound;
		private AudioPlayer MyPlayer;
		private bool MyPlaying;
		private PanelButton MyPlay = new PanelButton();

		public SoundForm(SoundItem NewSound) : base(false, false)
		{
			Text = Lang.Get("Sound");
			Icon = ImageManager.GetIconFromImage("Sound");
			Controls.Add(MyPlay);
			MyPlay.Symbol = Symbols.Play;
			MyPlay.Help = new LangText("~Play");
			MyPlay.Click += new VObject(MyPlay_Click);
			SetSound(NewSound);
			AddDefaultDialogButton(DialogButtonTypes.AutoOK);
			SetInnerSize(new HCSize(400, 150));
			CenterParent();
			LoadMax(true);
		}

		public static SoundForm Create(SoundItem NewSound)
		{
			if (MyForm == null)
			{
				MyForm = new SoundForm(NewSound);
				MyForm.Disposed += new EventHandler(MyForm_Disposed);
			}
			else
			{
				MyForm.SetSound(NewSound);
				MyForm.LoadMax();
			}
			return MyForm;
		}

		private static void MyForm_Disposed(object sender, EventArgs e)
		{
			MyForm = null;
		}

		public void SetSound(SoundItem NewSound)
		{
			Stop();
			MySound = NewSound;
			Invalidate();
		}

		private void MyPlay_Click(object Value)
		{
			if (MyPlaying)
			{
				Stop();
				return;
			}
			MyPlayer = new AudioPlayer(MySound.Sound);
			MyPlayer.OnEnded += new VObject(MyPlayer_OnEnded);
			MyPlayer.Play();
			if (MyPlayer.HasError)
			{
				MessageForm.Show(this, MyPlayer.Error, Lang.Get("Sound"), "Error", MessageBoxButtons.OK);
				Stop();
				return;
			}
			MyPlaying = true;
			MyPlay.Symbol = Symbols.Pause;
			MyPlay.Invalidate();
		}

		private void MyPlayer_OnEnded(object Value)
		{
			if (InvokeRequired)
			{
				Invoke(new VEmpty(Stop));
			}
			else
			{
				Stop();
			}
		}

		private void Stop()
		{
			if (MyPlayer != null)
			{
				MyPlayer.OnEnded -= new VObject(MyPlayer_OnEnded);
				MyPlayer.Stop();
				MyPlayer.Dispose();
				MyPlayer = null;
			}
			MyPlaying = false;
			MyPlay.Symbol = Symbols.Play;
			MyPlay.Invalidate();
		}

		public override void OnBaseClosing(HCCancelEvent e)
		{
			Stop();
			base.OnBaseClosing(e);
		}

		protected override void OnResize(EventArgs e)
		{
			Rendering = false;
			HCRectangle R = InnerBounds;
			MyPlay.Bounds = new HCRectangle(R.Left, R.Top + (R.Height - Art.PropertyMediumHeight) / 2, Art.PropertyMediumHeight, Art.PropertyMediumHeight);
			base.OnResize(e);
			Rendering = true;
		}

		/// <summary>
		/// The wave fills the space right of the button.
		/// </summary>
		protected override void OnRender(HCEvent e)
		{
			base.OnRender(e);
			if (MySound != null)
			{
				HCRectangle R = InnerBounds;
				MySound.Render(e.Graphics, new HCRectangle(R.Left + Art.PropertyMediumHeight + Art.Gap, R.Top, R.Width - Art.PropertyMediumHeight - Art.Gap, R.Height), PushButtonState.Normal, null);
			}
		}
	}
}
