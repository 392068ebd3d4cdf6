/*
 * Backs a message box dialog. It holds Title, Subject and Body text, an Icon, and a Buttons flag
 * set that the view reads through the Has* properties. Setting Icon or Buttons raises change
 * notifications only for the derived Has* properties, not for Icon or Buttons themselves. A button
 * press maps the command parameter to Result, adds the RememberAnswer flag when that box is
 * ticked, and calls OnComplete. Pressing a button when OnComplete is unset throws.
 */
using System;
using System.Windows;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class MessageViewModel : ViewModelBase
	{
		private string _title;
		private string _subject;
		private string _body;
		private MessageIcon _icon;
		private MessageButton _buttons;
		public string _rememberQuestion = null;

		public delegate void CompleteEventHandler();

		public string Title
		{
			get { return _title; }
			set { _title = value; RaisePropertyChanged("Title"); } 
		}

		public string Subject
		{
			get { return _subject; }
			set { _subject = value; RaisePropertyChanged("Subject"); } 
		}

		public string Body
		{
			get { return _body; }
			set { _body = value; RaisePropertyChanged("Body"); } 
		}

		public MessageIcon Icon 
		{	
			get { return _icon; }
			set {
				_icon = value; 
				RaisePropertyChanged("HasQuestionIcon");
				RaisePropertyChanged("HasWarningIcon");
				RaisePropertyChanged("HasErrorIcon");
			} 
		}

		public MessageButton Buttons
		{ 
			get { return _buttons; }
			set { 
				_buttons = value;
				RaisePropertyChanged("HasCancelButton");
				RaisePropertyChanged("HasOkButton");
				RaisePropertyChanged("HasYesButton");
				RaisePropertyChanged("HasYesToAllButton");
				RaisePropertyChanged("HasNoButton");
				RaisePropertyChanged("HasNoToAllButton");
				RaisePropertyChanged("HasRememberCheckbox");
			} 
		}

		public bool RememberAnswer {get;set;}

		public string RememberQuestion
		{
			get{ return _rememberQuestion;}
			set{
				_rememberQuestion = value;
				RaisePropertyChanged("RememberQuestion");
			}
		}

		public MessageButton Result { get; set; }
		

		public event CompleteEventHandler OnComplete;
		
		#region Construction
		public MessageViewModel()
		{
			ButtonPressCommand = new UI.DelegateCommand(OnButtonPress);
			// Defaults to Cancel only, so a caller that sets no buttons still gets a way to close
			// the box. Result stays None until a button is pressed.
			Buttons = MessageButton.Cancel;
			Result = MessageButton.None;
		}
		#endregion		

		#region Subscriptions

		public UI.DelegateCommand ButtonPressCommand { get; set; }

		#region Icon Subscriptions

		public bool HasQuestionIcon
		{
			get { return Icon == MessageIcon.Question; }
		}

		public bool HasWarningIcon
		{
			get { return Icon == MessageIcon.Warning; }
		}

		public bool HasErrorIcon
		{
			get { return Icon == MessageIcon.Error; }
		}
		#endregion

		#region Button Subscriptions

		public bool HasRememberCheckbox
		{
			// MessageButton is tested bitwise as a flag set. Example: with Buttons set to Yes, No
			// and RememberAnswer, HasYesButton, HasNoButton and HasRememberCheckbox are true and
			// the others are false.
			get { return (Buttons & MessageButton.RememberAnswer) != MessageButton.None; }
		}

		public bool HasCancelButton
		{
			get { return (Buttons & MessageButton.Cancel) != MessageButton.None; }
		}

		public bool HasOkButton
		{
			get { return (Buttons & MessageButton.Ok) != MessageButton.None; }
		}

		public bool HasYesButton
		{
			get { return (Buttons & MessageButton.Yes) != MessageButton.None; }
		}

		public bool HasYesToAllButton
		{
			get { return (Buttons & MessageButton.YesToAll) != MessageButton.None; }
		}

		public bool HasNoButton
		{
			get { return (Buttons & MessageButton.No) != MessageButton.None; }
		}
		public bool HasNoToAllButton
		{
			get { return (Buttons & MessageButton.NoToAll) != MessageButton.None; }
		}

		#endregion

		#endregion

		#region Command Handlers

		private void OnButtonPress(object sender)
		{
			// A parameter that is not a string, or an unrecognised string, leaves Result unchanged
			// (None on the first press), and OnComplete still fires.
			string btn = sender as string;
			if (btn != null)
			{
				if (btn == "CANCEL")
					Result = MessageButton.Cancel;
				else if (btn == "OK")
					Result = MessageButton.Ok;
				else if (btn == "YES")
					Result = MessageButton.Yes;
				else if (btn == "YESALL")
					Result = MessageButton.YesToAll;
				else if (btn == "NO")
					Result = MessageButton.No;
				else if (btn == "NOALL")
					Result = MessageButton.NoToAll;
			}

			if (RememberAnswer)
			{
				// With the box ticked, Result carries an extra flag, for example Yes plus
				// RememberAnswer rather than plain Yes.
				Result |= MessageButton.RememberAnswer;
			}

			if (OnComplete != null)
				OnComplete();
			else
				throw new Exception("The message box OnComplete handler has not been properly initialised");
		}
		#endregion		
	}
}
