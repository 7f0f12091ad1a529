/*
 * Shows the account takeover ID and password fields and collects validation errors. GetError turns
 * these into one message. Errors build up until ResetError replaces the list.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views.UI.PopupWindow {
	public class PopupWindowAccountTakeOverView : SelririxMonoBehaviour {
		public InputField id;
		public InputField password;
		public enum ErrorType {
			EmptyId,
			EmptyPassword,
			GrantError
		}
		List<ErrorType> errors = new List<ErrorType>();

		public void AddError(ErrorType error){
			errors.Add(error);
		}

		/// <summary>
		/// Adds one line per error, or two for GrantError, each ending in a newline. A duplicate
		/// entry repeats its text, and an empty list returns an empty string.
		/// </summary>
		public string GetError(){
			string allErrorStr = string.Empty;
			foreach(var error in errors){
				switch(error){
				case ErrorType.EmptyId:
					allErrorStr += "{0}\n".Formats("引き継ぎIDが入力されていません。");
					break;
				case ErrorType.EmptyPassword:
					allErrorStr += "{0}\n".Formats("パスワードが入力されていません。");
					break;
				case ErrorType.GrantError:
					allErrorStr += "{0}\n".Formats("入力された内容で引き継ぎを行うことが出来ませんでした。");
					allErrorStr += "{0}\n".Formats("入力された内容をご確認ください。");
					break;
				default:
					break;
				}
			}
			return allErrorStr;
		}

		public void ResetError(){
			this.errors = new List<ErrorType>();
		}

		public void SetId(string id){
			this.id.text = id;
		}

		public void SetPassword(string password){
			this.password.text = password;
		}
	}
}
