using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Classe responsavel de controlar o mundo do jogo.
/// </summary>
public class WorldManager : MonoBehaviour
{
    /// <summary>
    /// Instnocia Pblica e esttica da classe para acesso a variaveis e metodos no sistema inteiro.
    /// </summary>
		public static WorldManager Shared;
    /// <summary>
    /// Variavel publica para armazenar a pool manager de arvores.
    /// </summary>
		public Pool Trees;
		/// <summary>
    /// Variavel publica para armazenar a pool manager de pedras.
    /// </summary>
		public Pool Stones;

    /// <summary>
    /// Largura total do mundo
    /// </summary>
    public int WorldWidth = 200;
    /// <summary>
    /// Altura total do mundo
    /// </summary>
    public int WorldHeight = 200;

    /// <summary>
    /// Vetor que determina o alcance no eixo x e y na tiles do jogo
    /// </summary>
	  public WorldArray[] WorldData;

  	/// <summary>
  	/// Variavel que armazena as entidades do ambiente.
  	/// </summary>
  	private List<PoolItem> _enviroments;

    /// <summary>
    /// Metodo chamado ao entrar em estado de pre-sistema.
    /// </summary>
    void Awake ()
		{
			Application.targetFrameRate = 30;
			
      if(Shared != null)
  		{
  			Destroy(gameObject);
  			return;
  		}

  		Shared = this;
		}

    /// <summary>
    /// Metodo que limpa as tiles existentes, caso existam.
    /// </summary>
    public void SetupWorldData()
    {
        Debug.Log("Setuping World Data");

        // 200 rows of 200 empty tiles.
        WorldData = new WorldArray[200];
        for (int x = 0; x < WorldData.Length; x++)
            WorldData[x] = new WorldArray();
    }

    /// <summary>
    /// Obtem uma WorldData a partir da posio da tile passado por argumento.
    /// </summary>
    /// <returns>A tile desejada.</returns>
    /// <param name="x">Posicao de x na grid.</param>
    /// <param name="y">Posicao de y na grid.</param>
    public WorldData GetWorldData(int x, int y)
    {
        // No bounds check; x and y must fall inside the arrays or this throws.
        if (WorldData[x].Row[y] == null)
            return null;

        return WorldData[x].Row[y];
    }

    /// <summary>
    /// Define o tipo de tile para ser criado.
    /// </summary>
    /// <param name="x">Posicao de X na grid.</param>
    /// <param name="y">Posicao de Y na grid.</param>
    /// <param name="state">Tipo da tile.</param>
    public void SetWorldData(int x, int y, TileType state)
    {
		// Nothing deletes the tile instead of storing a state, so an empty tile is always null.
		if(state == TileType.Nothing)
    	{
      		WorldData[x].Row[y] = null;
    	}
		else
		{
			WorldData data = GetWorldData(x, y);
			
			if(data == null)
				WorldData[x].Row[y] =  new WorldData(x, y, state);
			else
				data.Status = state;
		}
    }

    /// <summary>
    /// Faz a remocao do tipo de Tile de uma posicao da grid.
    /// </summary>
    /// <param name="x">Posicao de x na grid.</param>
    /// <param name="y">Posicao de y na grid.</param>
    public void RemoveWorldDataStatus(int x, int y)
    {
      WorldData data = GetWorldData(x,y);

      if(data == null)
        return;

      data.Status = TileType.Nothing;
      WorldData[x].Row[y] = null;
    }

    /// <summary>
    /// Obtem a tile tocada atraves da posicao do mouse.
    /// </summary>
    /// <returns>Retorna a tile encontrada.</returns>
    /// <param name="hit">Ponto de toque na faixa do mouse.</param>
    public static WorldData GetTouchedTile(RaycastHit hit)
    {
    		// Tiles are one world unit apart; the hit point is rounded to the nearest whole x and
    		// z.
    		int x = Mathf.RoundToInt(hit.point.x);
    		int y = Mathf.RoundToInt(hit.point.z);

    		return Shared.GetWorldData(x, y);
    }
    #region World Enviroments
    /// <summary>
    /// Spawn das entidades de ambiente aleatoriamente nas tiles existentes.
    /// </summary>
    public void SpawnEnviroments()
    {
		    // Clears any earlier environment first, so calling this again replaces what is there.
		    DespawnEnviroments();
		    if(_enviroments == null)
			    _enviroments = new List<PoolItem>();
		
		    // Random.Range with ints excludes the upper bound, so 170 to 279 trees are attempted.
		    int qtd = Random.Range(170, 280);
		
		    for(int i = 0; i < qtd; i++)
		    {
			    int x, y;
			
			    // Up to 250 random tries per tree; if they all fail, that tree is silently
			    // skipped.
			    for(int j = 0; j < 250; j++)
			    {
				    do{
					    // The result is always even, so this loop runs once; x lies in 2 to 198.
					    x = 2 * Random.Range(1, 100);
				    }while(x % 2 != 0);
				
				    do{
					    y = 2 * Random.Range(1, 100);
				    }while(y % 2 != 0);
				
				    Vector3 newPos = new Vector3(x, 0, y);
				
				    if(IsValidPosition(newPos))
				    {
					    _enviroments.Add(Trees.Spawn(newPos));
					    break;
				    }
			    }
		    }
		
		    // 60 to 99 stones, each given up to 100 placement tries.
		    qtd = Random.Range(60, 100);
		
		    for(int i = 0; i < qtd; i++)
		    {
			    int x, y;
			
			    for(int j = 0; j < 100; j++)
			    {
				    do{
					    x = 2 * Random.Range(1, 100);
				    }while(x % 2 != 0);
				
				    do{
					    y = 2 * Random.Range(1, 100);
				    }while(y % 2 != 0);
				
				    Vector3 newPos = new Vector3(x, 0, y);
				
				    if(IsValidPosition(newPos))
				    {
					    _enviroments.Add(Stones.Spawn(newPos));
					    break;
				    }
			    }
		    }
    }
	
    /// <summary>
    /// Verifica se a posicao de x e y da grid esto com tiles de ambiente na tile de anlise.
    /// </summary>
    /// <returns>Verifica se aposicao encontra-se desocupada.</returns>
    /// <param name="position">Posicao.</param>
    private bool IsValidPosition(Vector3 position)
    {
        // Unreachable from SpawnEnviroments, which creates the list before any check.
        if (_enviroments == null)
            return true;

        if (GetWorldData((int)position.x, (int)position.z) != null)
        {
            // Tiles that block movement or building cannot receive trees or stones.
            if (GetWorldData((int)position.x, (int)position.z).Status == TileType.BlockMovement || GetWorldData((int)position.x, (int)position.z).Status == TileType.BlockBuilding)
            {
                return false;
            }
        }

        foreach (PoolItem item in _enviroments)
        {
            // Rejects the spot when it lies within 4 units of an existing item on both axes; the
            // later checks test the same ranges.
            if (position.x > item.transform.position.x - 4 && position.x <= item.transform.position.x ||
                position.x < item.transform.position.x + 4 && position.x >= item.transform.position.x)
            {
                if (position.z > item.transform.position.z - 4 && position.z <= item.transform.position.z ||
                    position.z < item.transform.position.z + 4 && position.z >= item.transform.position.z)
                {
                    return false;
                }
            }

            if (position.x < item.transform.position.x + 4)
            {
                if (position.x >= item.transform.position.x)
                {
                    if (position.z > item.transform.position.z - 4 && position.z <= item.transform.position.z ||
                        position.z < item.transform.position.z + 4 && position.z >= item.transform.position.z)
                    {
                        return false;
                    }
                }
            }

            if (position.z > item.transform.position.z - 4)
            {
                if (position.z <= item.transform.position.z)
                {
                    if (position.x > item.transform.position.x - 4 && position.x <= item.transform.position.x ||
                        position.x < item.transform.position.x + 4 && position.x >= item.transform.position.x)
                    {
                        return false;
                    }
                }
            }

            if (position.z < item.transform.position.z + 4)
            {
                if (position.z >= item.transform.position.z)
                {
                    if ((position.x > item.transform.position.x - 4 && position.x <= item.transform.position.x) ||
                        (position.x < item.transform.position.x + 4 && position.x >= item.transform.position.x))
                    {
                        return false;
                    }
                }
            }

        }

        return true;
    }

    /// <summary>
    /// Metodo que normaliza com o pool manager as entidades de ambientes, removendo todas as existententes.
    /// </summary>
    public void DespawnEnviroments()
    {
      if(_enviroments != null)
		  {
			  for(int i = 0; i < _enviroments.Count; i++)
			  {
				  // Null entries are skipped in case a spawn returned nothing.
				  if(_enviroments[i] != null)
					_enviroments[i].Despawn();
			  }
			_enviroments.Clear();
		  }
    }
    #endregion
}
