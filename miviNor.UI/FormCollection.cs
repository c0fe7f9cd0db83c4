/*
 * Keeps one chat window per contact or group and maps each window back to the id it was opened
 * for. formHash goes from a Uin or ClusterId to its window, and uinHash and clusterIdHash go the
 * other way. GetContactForm and GetClusterForm build and register a window on first request, and
 * Remove drops both directions so a later request for that id builds a fresh window.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using miviNor.UI.Forms;
using miviNor.UI.Panels;
using miviNor.UI.Beans;
using miviNor.QQCore.Bean;
using miviNor.QQCore.Misc;

namespace miviNor.UI
{
	public class FormCollection
	{
		/// <summary>
		/// True only for windows made by GetContactForm and not yet passed to Remove.
		/// </summary>
		public bool IsContact(ChatingForm form){
			return uinHash.ContainsKey(form);
		}

		public bool IsCluster(ChatingForm form){
			return clusterIdHash.ContainsKey(form);
		}

		public Uin GetUin(NormalIMForm form){
			return (Uin)uinHash[form];
		}

		public ClusterId GetClusterId(ClusterIMForm form){
			return (ClusterId)clusterIdHash[form];
		}

		public NormalIMForm GetContactForm(Uin uin){
			// As in GetClusterForm, the lock makes the check and insert one step.
			lock(formHash){
				if(!formHash.Contains(uin)){
					NormalIMForm form=new NormalIMForm(adapter);
					// Name and title are the contact number as decimal text: uin 10001 gives
					// "10001".
					form.Name=Convert.ToString((uint)uin);
					form.Text=Convert.ToString((uint)uin);
					formHash[uin]=form;
					uinHash[form]=uin;
				}
			}
			return (NormalIMForm)formHash[uin];
		}

		public ClusterIMForm GetClusterForm(ClusterId clusterId){
			lock(formHash){
				if(!formHash.Contains(clusterId)){
					ClusterIMForm form=new ClusterIMForm(adapter);
					form.Name=Convert.ToString(clusterId);
					form.Text=Convert.ToString(clusterId);
					formHash[clusterId]=form;
					clusterIdHash[form]=clusterId;
				}
			}
			return (ClusterIMForm)formHash[clusterId];
		}

		/// <summary>
		/// A window known to neither table is left as it is.
		/// </summary>
		public void Remove(ChatingForm form){
			if(IsCluster(form)){
				ClusterId clusterId=(ClusterId)clusterIdHash[form];
				formHash.Remove(clusterId);
				clusterIdHash.Remove(form);
			} else if(IsContact(form)){
				Uin uin=(Uin)uinHash[form];
				formHash.Remove(uin);
				uinHash.Remove(form);
			}
		}

		private readonly Hashtable uinHash=Hashtable.Synchronized(new Hashtable());
		private readonly Hashtable clusterIdHash=Hashtable.Synchronized(new Hashtable());
		
		/// <summary>
		/// Uin and ClusterId keys share this one table.
		/// </summary>
		private readonly Hashtable formHash=Hashtable.Synchronized(new Hashtable());
		readonly private GuiAdapter adapter;
		readonly private Form owner;

		public FormCollection(GuiAdapter adapter,Form owner)
		{
			this.adapter=adapter;
			this.owner=owner;
		}
	}
}
