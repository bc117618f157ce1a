using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manager responsavel de controlar os elementos do Mondo de Jogo
/// </summary>
public class NatureManager : MonoBehaviour {
	/// <summary>
	/// Referencia do Manager atual
	/// </summary>
	public static NatureManager Shared;
	
	/// <summary>
	/// Lista de Recursos Naturals
	/// </summary>
	List<Resource> _resources; 
	
	/// <summary>
	/// Metodo Awake
	/// </summary>
	void Awake ()
	{
		if(Shared != null)
		{
			Destroy(gameObject);
			return;
		}
		
		Shared = this;
		_resources = new List<Resource>();
	}
	
	/// <summary>
	/// Metodo responsvel por adicionar um novo recurso
	/// </summary>
	/// <param name='resource'>
	/// Recurso Natural
	/// </param>
	public void AddResource(Resource resource)
	{
		// Contains and IndexOf use the same equality, so the first branch writes back an entry
		// that is already equal; duplicates are never added.
		if(_resources.Contains(resource))
			_resources[_resources.IndexOf(resource)] = resource;
		else
			_resources.Add(resource);

        // The whole list is copied to player data after every single addition.
        PlayerDataManager.Shared.CreateNatureData(_resources.ToArray());
    }
}
