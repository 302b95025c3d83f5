/*
 * Keeps a robot model as a tree of part, fixer, cable and group objects under this component's
 * transform, and converts it to and from an XML document with a General header and a nested
 * Objects list. Loading builds each object from its saved type and key, raises Common.GUID past
 * every loaded guid, and hands the collected slide events to the AniSlideShow fetched in OnAwake.
 * Load, save, group and delete calls all use that AniSlideShow, so OnAwake must run first. Editing
 * methods create, attach, copy, group and ungroup objects. Deleted objects are only deactivated,
 * and saving skips inactive objects, so they drop out of the file. Save, Export and the static
 * preview readers share the same XML layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using System.IO;
using UnityEngine;
using WFIND;

public class Robot : SingletonBase<Robot>
{
	/// <summary>
	/// Written as the name attribute of General on save and read back from it on load; Design loads
	/// also rename the GameObject to it.
	/// </summary>
	public string		name;
	public string		author;
	public string		description;
	/// <summary>
	/// Source asset for the parameterless Load and LoadDirect overloads; it is replaced by the
	/// asset given to a TextAsset load.
	/// </summary>
	public TextAsset	xml;
	[HideInInspector]
	public Texture2D	image;
	[HideInInspector]
	public Vector3		viewPos;
	[HideInInspector]
	public Vector3		viewLookAtPos;
	[HideInInspector]
	public AniSlideShow aniSlideShow;
	[HideInInspector]
	public bool			DoneLoad = false;
	
	/// <summary>
	/// Looks up the AniSlideShow on the same GameObject, which the load, save, group and delete
	/// methods use.
	/// </summary>
	protected override void OnAwake()
	{
		aniSlideShow	= GetComponent<AniSlideShow>();
	}

	/// <summary>
	/// Builds a new part under the robot from a part definition asset and gives it the next guid.
	/// Load runs before the MeshCollider is added because the collider takes part.mesh, and the
	/// ShapeObject is told whether that mesh exists. SaveLayer comes last, after the layer is set
	/// to Part.
	/// </summary>
	public Part AddPart(TextAsset xmlPart)
	{
		// 1. create new part
		GameObject partGO	= new GameObject();
		partGO.transform.parent	= CachedTransform;
		// Set part layer
		partGO.layer	= LayerMask.NameToLayer("Part");

		// 2. Add Component to new part object
		partGO.AddComponent<SnapObject>();
		Part part		= partGO.AddComponent<Part>();
		part.guid		= Common.GUID++;
		part.xml		= xmlPart;
		part.Load(LoadOption.Design);

		MeshCollider coll	= partGO.AddComponent<MeshCollider>();
		coll.sharedMesh		= part.mesh;

		ShapeObject shape	= partGO.AddComponent<ShapeObject>();
		shape.UpdateShape(part.mesh != null, null);

		BaseObject bo		= partGO.AddComponent<BaseObject>();
		bo.SaveLayer();

		return part;
	}

	/// <summary>
	/// Clones the given objects and returns them as one group. A lone group is cloned as itself;
	/// anything else is wrapped in a new group under the robot.
	/// </summary>
	public Group CopyObjects(BaseObject[] bos)
	{
		GameObject[] cloneGOs	= new GameObject[bos.Length];
		BaseObject[] cloneBOs	= new BaseObject[bos.Length];
		List<BaseComponent> sortedObjects	= new List<BaseComponent>();

		bool copyGroup			= false;
		if(bos.Length == 1 && bos[0].GetComponent<Group>() != null)
		{
			copyGroup			= true;
		}

		// 1. copying original
		for(int i = 0;i < bos.Length;i++)
		{
			cloneGOs[i]		= (GameObject)Instantiate(bos[i].CachedGameObject);
			cloneBOs[i]		= cloneGOs[i].GetComponent<BaseObject>();
			cloneBOs[i].selected	= false;

			BaseObject[] childBOs	= cloneGOs[i].GetComponentsInChildren<BaseObject>(true);
			foreach(BaseObject childBO in childBOs)
			{
				if(childBO == null)
					continue;
				// Except when a lone group is copied, every cloned BaseObject gets a higher copy
				// level: -1 becomes 1 and any other value grows by one, e.g. 1 becomes 2.
				if(copyGroup == false)
				{
					childBO._copiedLevel	= (childBO._copiedLevel == -1 ? 1 : childBO._copiedLevel + 1);
				}

				AniSlideEvent[] ases	= childBO.GetComponents<AniSlideEvent>();
				foreach(AniSlideEvent ase in ases)
				{
					ase.CopiedEvent(false);
				}

				if(childBO == null)
					continue;
				
				// overlaped components removing
				BaseComponent bc	= childBO.GetComponent<BaseComponent>();
				Fixer fixer			= bc as Fixer;
				// Fixers whose MeshCollider is disabled are removed at once with DestroyImmediate,
				// so they never reach the guid pass; every other clone carrying a BaseComponent is
				// collected for it.
				if(fixer != null && fixer.GetComponent<MeshCollider>().enabled == false)
				{
					DestroyImmediate(fixer.CachedGameObject);
				}
				else if(bc != null)
				{
					sortedObjects.Add(bc);
				}
			}
		}

		// 2. sorting for overlaped components removed
		sortedObjects.Sort(new BaseComponentSort());

		// 3. assign guid
		foreach(BaseComponent bc in sortedObjects)
		{
			// Each kept clone gets a fresh guid in sorted order, and its GameObject is renamed
			// key[guid], e.g. a key of arm with guid 12 gives arm[12]; groups become Group[guid].
			Part part	= bc as Part;
			if(part != null)
			{
				part.guid					= Common.GUID++;
				part.CachedGameObject.name	= string.Format("{0}[{1:d}]", part.key, part.guid);
			}

			Fixer fixer	= bc as Fixer;
			if(fixer != null)
			{
				fixer.guid						= Common.GUID++;
				fixer.CachedGameObject.name		= string.Format("{0}[{1:d}]", fixer.key, fixer.guid);
			}

			Cable cable	= bc as Cable;
			if(cable != null)
			{
				// Cables with a disabled MeshCollider are destroyed here and skip the guid step;
				// Destroy is deferred, so the object still exists until the end of the frame.
				if(cable.GetComponent<MeshCollider>().enabled == false)
				{
					Destroy(cable.CachedGameObject);
					continue;
				}
				cable.guid					= Common.GUID++;
				cable.CachedGameObject.name	= string.Format("{0}[{1:d}]", cable.key, cable.guid);
			}

			Group group	= bc as Group;
			if(group != null)
			{
				group.guid						= Common.GUID++;
				group.CachedGameObject.name		= string.Format("Group[{0:d}]", group.guid);
			}
		}

		// 4. check inhercity copy
		Group resultGroup	= cloneGOs[0].GetComponent<Group>();
		// Several sources, or a single non-group source, are wrapped by CreateGroup, and every
		// event inside then records its group view.
		if(cloneGOs.Length > 1 || resultGroup == null)
		{
			resultGroup	= CreateGroup(cloneBOs);
			AniSlideEvent[] ases	= resultGroup.GetComponentsInChildren<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				ase.SaveGroupView();
			}
		}
		else
		{
			// Calculate Move distance
			Vector3 totalMove	= Vector3.zero;
			// For a copied group, the net displacement of its own Move events is summed, e.g.
			// moves of (1,0,0) and (0,2,0) give (1,2,0). Every event below the group is then
			// shifted by that amount, and the group's own events are destroyed afterwards.
			AniSlideEvent[] ases	= resultGroup.GetComponents<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				if(ase != null && ase.type == AniSlideEvent.Type.Move)
					totalMove	+= ase.endMovePos - ase.startMovePos;
			}

			// Group 에 속한 모든 이벤트 처리
			ases	= resultGroup.GetComponentsInChildren<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				// Events on the group object itself are skipped here because they are destroyed
				// below.
				if(ase.CachedTransform == resultGroup.CachedTransform)
					continue;
				ase.SaveViewMove(totalMove);
				ase.SaveGroupView();
			}

			cloneGOs[0].layer	= LayerMask.NameToLayer("Part");

			AniSlideEvent[] groupEvents	= resultGroup.GetComponents<AniSlideEvent>();
			for(int i = 0;i < groupEvents.Length;i++)
			{
				Destroy(groupEvents[i]);
			}
		}

		return resultGroup;
	}

	/// <summary>
	/// Clones one object as a loose part, with a new guid and key[guid] name on the root only, and
	/// strips its fixers, cables and slide events.
	/// </summary>
	public Part CopyObject(BaseObject a_bo)
	{
		GameObject cloneGO	= (GameObject)Instantiate(a_bo.CachedGameObject);
		Part cloneObj		= cloneGO.GetComponent<Part>();
		// Re-allocate guid
		cloneObj.guid		= Common.GUID++;
		cloneObj.CachedGameObject.name	= string.Format("{0}[{1:d}]", cloneObj.key, cloneObj.guid);
		
		// remove fixers
		BaseObject[] clone_children	= cloneGO.GetComponentsInChildren<BaseObject>();
		foreach(BaseObject obj in clone_children)
		{
			obj.selected	= false;
			// Fixers and cables are deactivated before Destroy because Destroy waits until the end
			// of the frame, while inactive objects are skipped at once by SaveObject and
			// MoveToCenter.
			Fixer fx		= obj.GetComponent<Fixer>();
			Cable cb		= obj.GetComponent<Cable>();
			if(fx != null || cb != null)
			{
				obj.gameObject.SetActive(false);
				Destroy(obj.CachedGameObject);
				continue;
			}
		}

		// remove ani slide events
		cloneGO.layer			= LayerMask.NameToLayer("Part");
		AniSlideEvent[] ases	= cloneGO.GetComponentsInChildren<AniSlideEvent>();
		for(int i = 0;i < ases.Length;i++)
		{
			Destroy(ases[i]);
		}
		
		return cloneObj;
	}

	/// <summary>
	/// Swaps the part's definition asset and rebuilds the part in Design mode through Part.Change.
	/// </summary>
	public void ChangePart(Part part, TextAsset xmlPart)
	{
		part.xml	= xmlPart;
		part.Change(LoadOption.Design);
	}

	/// <summary>
	/// Creates a fixer from its asset, snaps one of its snap points onto snapPoint and returns it,
	/// or returns null when it does not fit. On success snapDepth holds the world-space offset the
	/// fixer travels to seat fully, and fixer.Depth gets the same offset in the parent's local
	/// space.
	/// </summary>
	public Fixer AttachFixer(TextAsset xmlFixer, SnapPoint snapPoint, ref Vector3 snapDepth, bool fully)
	{
		// add to robot
		GameObject goFixer		= new GameObject();
		Transform fxTrans		= goFixer.transform;
		fxTrans.parent			= CachedTransform;
		goFixer.layer			= LayerMask.NameToLayer("Part");

		Fixer fixer				= goFixer.AddComponent<Fixer>();
		fixer.guid				= Common.GUID++;
		fixer.xml				= xmlFixer;
		SnapObject so			= goFixer.AddComponent<SnapObject>();
		fixer.Load(LoadOption.Design);

		MeshCollider coll		= goFixer.AddComponent<MeshCollider>();
		coll.sharedMesh			= fixer.mesh;
		ShapeObject shape		= goFixer.AddComponent<ShapeObject>();
		shape.UpdateShape(fixer.mesh != null, null);
		BaseObject fixerBO		= goFixer.AddComponent<BaseObject>();
		fixerBO.SaveLayer();

		SnapPoint fsp			= null;
		float maxDiameter		= 0f;
		float snapDiameter		= snapPoint.diameter;

		// fsp ends as the last snap point reached. Each hole's snap points are scanned until one
		// without a collider, and the widest diameter seen is kept.
		foreach(Hole hole in fixer.holes)
		{
			foreach(Transform trans in hole.CachedTransform)
			{
				fsp				= trans.GetComponent<SnapPoint>();
				if(fsp.diameter > maxDiameter)
					maxDiameter = fsp.diameter;
				if(fsp.collider == null)
					break;
			}
		}
		
		// The target's usable diameter is the smaller of snapPoint and the point already snapped
		// to it.
		if(snapPoint.otherSnapPoint != null)
		{
			if(snapPoint.otherSnapPoint.diameter < snapDiameter)
				snapDiameter	= snapPoint.otherSnapPoint.diameter;
		}
	
		if(fsp.otherSnapPoint != null)
		{
			if(fsp.otherSnapPoint.diameter > maxDiameter)
				maxDiameter		= fsp.otherSnapPoint.diameter;
		}

		// The fixer is refused when its widest diameter exceeds the target's, e.g. a target of 3
		// against a fixer point of 4 returns null after the new object is destroyed.
		if(snapDiameter < maxDiameter)
		{
			fixerBO.CachedTransform.parent		= snapPoint.CachedTransform.parent.parent;
			Destroy(goFixer);
			return null;
		}

		// Rotate Fixer
		fixerBO.CachedTransform.rotation	= Quaternion.FromToRotation(fsp.CachedTransform.up, -snapPoint.CachedTransform.up) * fixerBO.CachedTransform.rotation;
		// The first rotation turned fsp's up against snapPoint's up. This one turns fsp's forward
		// onto snapPoint's forward about their cross product. When the forwards are parallel the
		// cross is zero and fsp's up becomes the axis, which for opposite forwards gives a half
		// turn about it.
		Vector3 newSnapCross	= Vector3.Cross(fsp.CachedTransform.forward, snapPoint.CachedTransform.forward);
		if(newSnapCross == Vector3.zero)
		{
			newSnapCross		= fsp.CachedTransform.up;
		}
		else
		{
			newSnapCross.Normalize();
		}
		float newSnapAngle		= Vector3.Angle(fsp.CachedTransform.forward, snapPoint.CachedTransform.forward);
		fixerBO.CachedTransform.Rotate(newSnapCross, newSnapAngle, Space.World);
		
		// Move Fixer
		fixerBO.CachedTransform.position += snapPoint.CachedTransform.position - fsp.CachedTransform.position;
		
		// Snap Depth
		float depthDiff		= snapPoint.snapDepth - fsp.snapDepth;
		
		// When the fixer's snap depth exceeds the target's, e.g. 3 against 1 giving -2, the fixer
		// moves 2 units back along fsp's up. This is skipped only when snapPoint is snapToOpen and
		// fully is true.
		if(depthDiff < 0)
		{
			if(snapPoint.snapToOpen == false)
				fixerBO.CachedTransform.position	+= fsp.CachedTransform.up * depthDiff;
			else if(fully == false)
				fixerBO.CachedTransform.position += fsp.CachedTransform.up * depthDiff;
		}
		
		// The fixer is reparented to snapPoint's grandparent; assigning parent keeps the world
		// pose just computed.
		fixerBO.CachedTransform.parent		= snapPoint.CachedTransform.parent.parent;

		// snapDepth points along fsp's left (negative right) by its width when both points allow
		// side insertion, and otherwise down fsp's up axis by its depth.
		if(snapPoint.sideInsert && fsp.sideInsert)
		{
			snapDepth	= -fsp.CachedTransform.right * Mathf.Abs(fsp.width);
		}
		else
		{
			snapDepth	= -fsp.CachedTransform.up * Mathf.Abs(fsp.depth);
		}

		so.Refresh();

		// A throwaway object is placed at the parent's position plus snapDepth, with the parent's
		// rotation, and then reparented. Its local position is that world point in the parent's
		// coordinates, which becomes fixer.Depth.
		GameObject tempGO		= new GameObject();
		Transform tempTrans		= tempGO.transform;
		tempTrans.position		= snapDepth + fxTrans.parent.position;
		tempTrans.rotation		= fxTrans.parent.rotation;
		tempTrans.parent		= fxTrans.parent;
		fixer.Depth				= tempTrans.localPosition;
		Destroy(tempGO);

		return fixer;
	}

	/// <summary>
	/// Creates a cable from its asset and snaps its first port onto m_port, using the two ports'
	/// AttachSnapPoint and the same up-then-forward alignment as AttachFixer, but with no diameter
	/// check. The cable definition must yield at least one port, and both ports need a SnapObject.
	/// </summary>
	public Cable AttachCable(TextAsset m_xmlCable, Port m_port, ref Vector3 m_snapDepth)
	{
		// add to robot
		GameObject cableGO	= new GameObject();
		Transform ct		= cableGO.transform;
		ct.parent			= CachedTransform;
		cableGO.layer		= LayerMask.NameToLayer("Part");
		
		Cable cable			= cableGO.AddComponent<Cable>();
		cable.guid			= Common.GUID++;
		cable.xml			= m_xmlCable;
		cable.Load(LoadOption.Design);

		MeshCollider coll	= cableGO.AddComponent<MeshCollider>();
		coll.sharedMesh		= cable.mesh;
		ShapeObject shape	= cableGO.AddComponent<ShapeObject>();
		shape.UpdateShape(cable.mesh != null, null);
		BaseObject bo		= cableGO.AddComponent<BaseObject>();
		bo.SaveLayer();

		// Attach Calculate
		Port port			= cable.ports[0];
		
		SnapObject cso		= port.GetComponent<SnapObject>();
		SnapObject tso		= m_port.GetComponent<SnapObject>();
		
		SnapPoint csp		= cso.AttachSnapPoint;
		SnapPoint tsp		= tso.AttachSnapPoint;
		
		bo.CachedTransform.rotation	= Quaternion.FromToRotation(csp.CachedTransform.up, -tsp.CachedTransform.up) * bo.CachedTransform.rotation;
		
		Vector3 newSnapCross	= Vector3.Cross(csp.CachedTransform.forward, tsp.CachedTransform.forward);
		if(newSnapCross == Vector3.zero)
		{
			newSnapCross		= csp.CachedTransform.up;
		}
		else
		{
			newSnapCross.Normalize();
		}
		float newSnapAngle		= Vector3.Angle(csp.CachedTransform.forward, tsp.CachedTransform.forward);
		bo.CachedTransform.Rotate(newSnapCross, newSnapAngle, Space.World);
		
		// Move cable
		bo.CachedTransform.position		+= tsp.CachedTransform.position - csp.CachedTransform.position;
		// The cable hangs under m_port's owner. m_snapDepth is tsp's up scaled by -tsp.depth, and
		// cable.Depth gets that offset in the owner's local space through the same
		// temporary-object step as AttachFixer.
		bo.CachedTransform.parent		= m_port.owner.transform;
		
		// Snap Depth
		m_snapDepth			= tsp.CachedTransform.up * -tsp.depth;
		
		GameObject	tempGO	= new GameObject();
		Transform tempTrans	= tempGO.transform;
		tempTrans.position	= m_snapDepth + bo.CachedTransform.parent.position;
		tempTrans.rotation	= bo.CachedTransform.parent.rotation;
		tempTrans.parent	= bo.CachedTransform.parent;
		cable.Depth			= tempTrans.localPosition;
		Destroy(tempGO);

		return cable;
	}

	/// <summary>
	/// Shifts every active child so the robot's content sits at this transform. The target is the
	/// average of two estimates: the centre of a box spanned by each mesh's bounds corners rotated
	/// into world space, and the mean child position. Example: a box centre of (4,0,0), a mean of
	/// (2,0,0) and the robot at the origin give (3,0,0), subtracted from each child's local
	/// position.
	/// </summary>
	public void MoveToCenter()
	{
		if(CachedTransform.childCount == 0)
			return;

		Vector3 boundsMax	= new Vector3(-1e+06f, -1e+06f, -1e+06f);
		Vector3 boundsMin	= new Vector3(1e+06f, 1e+06f, 1e+06f);

		Vector3 meanPos	= Vector3.zero;

		foreach(Transform child in CachedTransform)
		{
			if(child.gameObject.activeSelf == false)
				continue;

			meanPos	+= child.position;

			MeshFilter	mf	= child.GetComponent<MeshFilter>();
			if(mf == null)
				continue;

			Mesh mesh		= mf.sharedMesh;
			if(mesh == null)
				continue;
			
			// Only the min and max corners of each mesh's bounds are rotated and placed, so the
			// box follows those two points rather than all eight corners.
			Vector3 max	= child.position + child.rotation * mesh.bounds.max;
			if(boundsMax.x < max.x) boundsMax.x	= max.x;
			if(boundsMax.y < max.y) boundsMax.y	= max.y;
			if(boundsMax.z < max.z) boundsMax.z	= max.z;
			
			Vector3 min	= child.position + child.rotation * mesh.bounds.min;
			if(boundsMin.x > min.x) boundsMin.x	= min.x;
			if(boundsMin.y > min.y) boundsMin.y	= min.y;
			if(boundsMin.z > min.z) boundsMin.z	= min.z;
		}

		// With all children inactive, the bounds stay at ±1e6. Their midpoint is still zero, so
		// the shift then comes only from meanPos.
		meanPos				/= CachedTransform.childCount;

		Vector3 pos			= (boundsMax + boundsMin) * 0.5f;
		pos					= (pos + meanPos) * 0.5f;
		pos					-= CachedTransform.position;

		foreach(Transform child in CachedTransform)
		{
			if(child.gameObject.activeSelf == false)
				continue;

			child.localPosition	-= pos;
			BaseObject bo				= child.GetComponent<BaseObject>();
			// Each moved BaseObject stores its new transform so a later save or LoadTransform uses
			// the centred pose.
			if(bo != null)
				bo.SaveTransform();
		}
	}

	/// <summary>
	/// Groups directly under the robot's own transform.
	/// </summary>
	public Group CreateGroup(BaseObject[] bos)
	{
		return CreateGroup(CachedTransform, bos);
	}

	/// <summary>
	/// Returns null for an empty array. Otherwise the group object gets a guid and a Group[guid]
	/// name, is placed at the centre of its members, takes them as children, and is then parented
	/// to parentTransform.
	/// </summary>
	public Group CreateGroup(Transform parentTransform, BaseObject[] bosOfChildren)
	{
		if(bosOfChildren.Length == 0)
			return null;

        GameObject newGO		= new GameObject();
        newGO.layer				= LayerMask.NameToLayer("Part");
        SnapObject so			= newGO.AddComponent<SnapObject>();
        Group group				= newGO.AddComponent<Group>();
        group.guid				= Common.GUID++;
        group.name				= string.Format("Group[{0:d}]", group.guid);
        newGO.name				= group.name;

		Vector3 ctr				= Vector3.zero;
		Vector3 ctrOfAll		= Vector3.zero;
		int numOfMeshObjs		= 0;

		for(int i = 0;i < bosOfChildren.Length;i++)
		{
			ctrOfAll			+= bosOfChildren[i].CachedTransform.position;
			if(bosOfChildren[i].GetComponent<MeshCollider>() != null)
			{
				ctr				+= bosOfChildren[i].CachedTransform.position;
				numOfMeshObjs++;
			}
		}

		// With no MeshCollider among the members, the centre is that of all of them.
		group.CachedTransform.position			= numOfMeshObjs > 0 ? ctr / numOfMeshObjs : ctrOfAll / bosOfChildren.Length;
		for(int i = 0;i < bosOfChildren.Length;i++)
		{
			// Reparenting keeps each member's world pose. SaveTransform runs after it, so it sees
			// the member under the group, and the member is flagged as grouped.
			bosOfChildren[i].CachedTransform.parent		= group.CachedTransform;
			bosOfChildren[i].SaveTransform();
			bosOfChildren[i].isGrouped	= true;
		}

        group.CachedTransform.parent	= parentTransform;

        ShapeObject shape				= newGO.AddComponent<ShapeObject>();
        shape.UpdateShape(true, null);
        so.Refresh();

        BaseObject bo	= newGO.AddComponent<BaseObject>();
        bo.SaveLayer();

		// Move events of direct children are made relative to the group by subtracting its local
		// position, e.g. a group at (2,0,0) turns a start of (5,0,0) into (3,0,0); DestroyGroup
		// adds the same offset back.
		Vector3 lpos	= group.CachedTransform.localPosition;

		foreach(Transform child in group.CachedTransform)
		{
			AniSlideEvent[] ases	= child.GetComponents<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				if(ase.type == AniSlideEvent.Type.Move)
				{
					ase.startMovePos	-= lpos;
					ase.endMovePos		-= lpos;
				}
			}
		}

		// members lists every BaseObject below the group, including the group's own BaseObject,
		// since GetComponentsInChildren includes the root.
		group.members.AddRange(group.GetComponentsInChildren<BaseObject>());

		return group;
	}

	/// <summary>
	/// Refreshes a group after its members changed; only active direct children count. An empty
	/// active group is deactivated and the method returns, and an inactive group with active
	/// members is switched back on.
	/// </summary>
	public void ReGroup(Transform groupTransform)
	{
		if(groupTransform == null)
			return;

		GameObject groupGO		= groupTransform.gameObject;
		List<BaseObject> bos	= new List<BaseObject>();

		foreach(Transform child in groupTransform)
		{
			if(child.gameObject.activeSelf == false)
				continue;
			
			BaseObject bo	= child.GetComponent<BaseObject>();
			if(bo != null && bos.Contains(bo) == false)
				bos.Add(bo);
		}
		
		if(groupGO.activeSelf == true && bos.Count == 0)
		{
			groupGO.SetActive(false);
			return;
		}
		else if(groupGO.activeSelf == false && bos.Count > 0)
		{
			groupGO.SetActive(true);
		}
		
		// The rotation is set aside so the shape, the saved member transforms and the snap data
		// are computed with the group aligned to its grandparent, or with the plain quaternion
		// below at the top level. The rotation is restored afterwards.
		Quaternion rotationBackup		= groupTransform.rotation;
		if(groupTransform.parent != CachedTransform && groupTransform.parent.parent != null)
		{
			groupTransform.rotation	= groupTransform.parent.parent.rotation;
		}
		else
		{
			groupTransform.rotation	= new Quaternion(0, 0, 0, 0);
		}
		
		ShapeObject shape	= groupTransform.GetComponent<ShapeObject>();
		shape.UpdateShape(true, null);
		foreach(BaseObject bo in bos)
		{
			bo.SaveTransform();
		}
				
		SnapObject so	= groupTransform.GetComponent<SnapObject>();
		so.Refresh();
		
		groupTransform.rotation					= rotationBackup;
		// The members are listed anew, so a second call keeps no stale or duplicate entries.
		groupTransform.GetComponent<Group>().members.Clear();
		groupTransform.GetComponent<Group>().members.AddRange(groupTransform.GetComponentsInChildren<BaseObject>());
	}

	/// <summary>
	/// Ungroups by moving each direct child to the group's parent and adding back the offset that
	/// CreateGroup took off their Move events. The group is then deactivated instead of destroyed,
	/// so saving skips it.
	/// </summary>
	public void DestroyGroup(Group group)
	{
		List<BaseObject> children	= new List<BaseObject>();
		Vector3 lpos	= group.CachedTransform.localPosition;

		foreach(Transform child in group.CachedTransform)
		{
			BaseObject bo	= child.GetComponent<BaseObject>();
			if(bo != null)
				children.Add(bo);
		}
		
		foreach(BaseObject bo in children)
		{
			bo.CachedTransform.parent		= group.CachedTransform.parent;
			bo.isGrouped					= false;
			bo.SaveTransform();

			SnapObject so					= bo.GetComponent<SnapObject>();
			if(so != null)
				so.Refresh();

			AniSlideEvent[] ases			= bo.GetComponents<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				if(ase.type == AniSlideEvent.Type.Move)
				{
					ase.startMovePos		+= lpos;
					ase.endMovePos			+= lpos;
					// Move events lose any rotation and keep the child's current local rotation at
					// both start and end.
					ase.startMoveRot		= bo.CachedTransform.localRotation;
					ase.endMoveRot			= bo.CachedTransform.localRotation;
				}
			}
		}

		group.CachedGameObject.SetActive(false);
		// The slide show is refreshed once, after every child has moved.
		aniSlideShow.Refresh();
	}

	/// <summary>
	/// Deletes each object, then refreshes the slide show once.
	/// </summary>
	public void DeleteObject(BaseObject[] bos)
	{
		foreach(BaseObject bo in bos)
		{
			DeleteObject(bo);
		}
		aniSlideShow.Refresh();
	}

	/// <summary>
	/// Deleting only deactivates the object, every active BaseObject below it and their direct Hole
	/// children. SaveObject skips inactive objects, so they are left out of the next save.
	/// </summary>
	public void DeleteObject(BaseObject bo)
	{
		BaseObject[] o_childs	= bo.GetComponentsInChildren<BaseObject>();
		foreach(BaseObject obj in o_childs)
		{
			foreach(Transform trans in obj.CachedTransform)
			{
				Hole hole		= trans.GetComponent<Hole>();
				if(hole != null)
				{
					hole.CachedGameObject.SetActive(false);
				}
			}

			obj.CachedGameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sets the slide show to no current event (-1) and restores every object below the robot to
	/// its editing state.
	/// </summary>
	public void ReadyToEdit()
	{
		if(aniSlideShow != null)
		{
			aniSlideShow.currentIndex = -1;
		}
		foreach(Transform trans in CachedTransform)
		{
			ReadyToEditObject(trans.gameObject);
		}
	}
	/// <summary>
	/// Inactive objects are skipped along with their subtrees unless they carry a Hole or Port,
	/// which are switched back on. Each BaseObject is made visible and has its saved transform
	/// restored through LoadTransform, and then its children are handled recursively.
	/// </summary>
	public void ReadyToEditObject(GameObject go)
	{
		Hole hole	= go.GetComponent<Hole>();
		Port port	= go.GetComponent<Port>();
		if(go.activeSelf == false && hole == null && port == null)
			return;

		BaseObject bo	= go.GetComponent<BaseObject>();
		if(bo != null)
		{
			if(bo.visible == false)
			{
				bo.visible	= true;
			}

			bo.LoadTransform();
		}
		if(hole != null || port != null)
		{
			go.SetActive(true);
		}
				
		foreach(Transform trans in go.transform)
		{
			ReadyToEditObject(trans.gameObject);
		}
	}

	/// <summary>
	/// Clears the robot: all slide events, all child objects, the text fields and the image.
	/// Common.GUID is reset to 0, so the next guid handed out is 0.
	/// </summary>
	public void New()
	{
		if(aniSlideShow != null)
		{
			aniSlideShow.RemoveEventAll();
		}

		// Children are first copied to a list, because destroying them while enumerating the
		// transform would change the list being walked.
		List<Transform> childs	= new List<Transform>();
		foreach(Transform child in CachedTransform)
		{
			childs.Add(child);
		}
		foreach(Transform child in childs)
		{
			DestroyImmediate(child.gameObject);
		}

		name				= string.Empty;
		author				= string.Empty;
		description			= string.Empty;
		image				= null;
		Common.GUID			= 0;
	}

	/// <summary>
	/// Synchronous load from the stored xml asset.
	/// </summary>
	public void LoadDirect(LoadOption option)
	{
		LoadDirect(xml, option);
	}

	/// <summary>
	/// Loads the whole robot within one call, unlike Load, which spreads the work over frames. Any
	/// exception, such as a missing name or eventNum attribute, is logged and stops the load; xml
	/// is then unchanged, and DoneLoad stays false if the reset already ran.
	/// </summary>
	public void LoadDirect(TextAsset asset, LoadOption option)
	{
		const bool RunLittle	= true;

		if(asset == null)
			return;
		XmlDocument xmldoc	= new XmlDocument();
		
		try
		{
			System.IO.StringReader reader	= new StringReader(asset.text);
			xmldoc.Load(XmlReader.Create(reader));
			
			New();
			DoneLoad			= false;
			
			// General
			XmlElement xmlGeneral	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General");
			name					= xmlGeneral.Attributes["name"].Value;
			if(option == LoadOption.Design)
				CachedGameObject.name			= name;

			if(xmlGeneral.Attributes["author"] != null)
				author								= xmlGeneral.Attributes["author"].Value;
			else
				author								= string.Empty;
			
			if(xmlGeneral.Attributes["desc"] != null)
				description							= xmlGeneral.Attributes["desc"].Value;
			else
				description							= string.Empty;
			
			AniSlideEvent[] events;
			// Only Design, Full and Play loads collect events. The array is sized from eventNum
			// and filled by index in LoadObject.
			if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
				events		= new AniSlideEvent[int.Parse(xmlGeneral.Attributes["eventNum"].Value)];
			else
				events		= new AniSlideEvent[0];
			
			XmlElement xmlView	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/View");
			if(xmlView != null)
			{
				viewPos			= Common.StringToVector(xmlView.Attributes["position"].Value);
				viewLookAtPos	= Common.StringToVector(xmlView.Attributes["target"].Value);
			}
			
			if(option != LoadOption.Play)
			{
				XmlElement xmlImage	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/Image");
				if(xmlImage != null && string.IsNullOrEmpty(xmlImage.InnerXml) == false)
				{
					if(image == null)
					image	= new Texture2D(160, 160, TextureFormat.ARGB32, false);
					
					image.LoadImage(Convert.FromBase64String(xmlImage.InnerXml));
				}
			}
			
			XmlNodeList xmlNodes	= xmldoc.SelectNodes("/Robot/Objects/object");
			if(xmlNodes != null)
			{
				bool isContinue				= false;
				
				foreach(XmlElement xmlObject in xmlNodes)
				{
					LoadObject(xmlObject, CachedTransform, events, option);
					
					if(option == LoadOption.Play)
					{
						isContinue			^= RunLittle;
					}
					
					if(isContinue)
						continue;
				}
			}
			
			if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
			{
				aniSlideShow.AddEvents(events);
			}
			aniSlideShow.SetEventIndex();
			
			if(option == LoadOption.Design || option == LoadOption.Full)
			{
				// Copy levels are derived from the loaded event data, and only for Design and Full
				// loads.
				InitCopiedLevel(CachedTransform, -1);
			}
			
			DoneLoad		= true;
			xml				= asset;
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}

	}
	/// <summary>
	/// Returns at once for a null or empty path. XmlResolver is null, so the document loads without
	/// resolving external resources, and parse errors are logged.
	/// </summary>
	public void Load(string path, LoadOption option)
	{
		if(path == null)
			return;

		if(path.Length == 0)
			return;
		
		XmlDocument xmldoc	= new XmlDocument();
		xmldoc.XmlResolver	= null;
		
		try
		{
			xmldoc.Load(path);
			Load(xmldoc, option);
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	public void Load(LoadOption option)
	{
		Load(xml, option);
	}

	/// <summary>
	/// xml is assigned once the coroutine has started, which is before loading finishes; DoneLoad
	/// marks the end.
	/// </summary>
	public void Load(TextAsset asset, LoadOption option)
	{
		if(asset == null)
			return;
		XmlDocument xmldoc	= new XmlDocument();
		
		try
		{
			System.IO.StringReader reader	= new StringReader(asset.text);
			xmldoc.Load(XmlReader.Create(reader));
			Load(xmldoc, option);
			xml				= asset;
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
	}

	/// <summary>
	/// Starts the coroutine loader, which runs up to its first yield within this call.
	/// </summary>
	public void Load(XmlDocument xmldoc, LoadOption option)
	{
		StartCoroutine(_Load(xmldoc, option));
	}

	/// <summary>
	/// Goes through the same steps as LoadDirect, but yields frames between top-level objects.
	/// </summary>
	IEnumerator _Load(XmlDocument xmldoc, LoadOption option)
	{
		const bool RunLittle	= true;

		New();
		DoneLoad			= false;
		
		// General
		XmlElement xmlGeneral	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General");
		name					= xmlGeneral.Attributes["name"].Value;
		if(option == LoadOption.Design)
			CachedGameObject.name			= name;

		if(xmlGeneral.Attributes["author"] != null)
			author								= xmlGeneral.Attributes["author"].Value;
		else
			author								= string.Empty;
		
		if(xmlGeneral.Attributes["desc"] != null)
			description							= xmlGeneral.Attributes["desc"].Value;
		else
			description							= string.Empty;
		
		AniSlideEvent[] events;
		if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
			events		= new AniSlideEvent[int.Parse(xmlGeneral.Attributes["eventNum"].Value)];
		else
			events		= new AniSlideEvent[0];
		
		XmlElement xmlView	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/View");
		if(xmlView != null)
		{
			viewPos			= Common.StringToVector(xmlView.Attributes["position"].Value);
			viewLookAtPos	= Common.StringToVector(xmlView.Attributes["target"].Value);
		}
		
		if(option != LoadOption.Play)
		{
			XmlElement xmlImage	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/Image");
			if(xmlImage != null && string.IsNullOrEmpty(xmlImage.InnerXml) == false)
			{
				if(image == null)
				image	= new Texture2D(160, 160, TextureFormat.ARGB32, false);
				
				image.LoadImage(Convert.FromBase64String(xmlImage.InnerXml));
			}
		}
		
		XmlNodeList xmlNodes	= xmldoc.SelectNodes("/Robot/Objects/object");
		if(xmlNodes != null)
		{
			bool isContinue				= false;
			
			foreach(XmlElement xmlObject in xmlNodes)
			{
				LoadObject(xmlObject, CachedTransform, events, option);
				
				// In Play loads isContinue toggles on every pass, so a frame is yielded after
				// every second top-level object. In other loads it stays false, and every object
				// is followed by a yield.
				if(option == LoadOption.Play)
				{
					isContinue			^= RunLittle;
				}
				
				if(isContinue)
					continue;
				else
					yield return null;
			}
		}
		
		if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
		{
			aniSlideShow.AddEvents(events);
		}
		aniSlideShow.SetEventIndex();
		
		if(option == LoadOption.Design || option == LoadOption.Full)
		{
			InitCopiedLevel(CachedTransform, -1);
		}
		
		DoneLoad		= true;
	}

	/// <summary>
	/// Sets _copiedLevel on each BaseObject below trans: -1 when none of its events has a negative
	/// Index, otherwise the given level. Children of an object carrying a VisibleAll event are
	/// visited one level higher, counting from 0 when level is negative; other children keep the
	/// current level. Example: from -1, a VisibleAll object passes 1 to its children, and a child
	/// there with an Index -1 event gets 1.
	/// </summary>
	private void InitCopiedLevel(Transform trans, int level)
	{
		int nextLevel	= (level < 0) ? 0 : level;
		bool isAlled	= false;
		bool isIndexed	= true;

		foreach(Transform t in trans)
		{
			BaseObject bo	= t.GetComponent<BaseObject>();
			if(bo == null)
				continue;

			AniSlideEvent[] ases	= t.GetComponents<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				if(ase.type == AniSlideEvent.Type.VisibleAll)
					isAlled		= true;
				if(ase.Index < 0)
					isIndexed	= false;
			}

			bo._copiedLevel		= isIndexed ? -1 : level;
			if(isAlled)
			{
				InitCopiedLevel(t, nextLevel + 1);
			}
			else
			{
				InitCopiedLevel(t, level);
			}
			// Both flags are reset for each child, so one object's events never affect its
			// siblings.
			isAlled				= false;
			isIndexed			= true;
		}
	}

	/// <summary>
	/// Builds one saved object, and recursively its children, under parent. Design and Full get
	/// snap, collider and shape components; Design, Full and Play get BaseObject, events and
	/// control defaults; non-Play objects go on the Part layer.
	/// </summary>
	private void LoadObject(XmlElement xmlObject, Transform parent, AniSlideEvent[] events, LoadOption option)
	{
		GameObject thisGO	= new GameObject();
		Transform trans		= thisGO.transform;

		if(option != LoadOption.Play)
			thisGO.layer	= LayerMask.NameToLayer("Part");

		trans.parent		= parent;
		trans.localPosition	= Common.StringToVector(xmlObject.Attributes["position"].Value);
		trans.localRotation	= Common.StringToQuaternion(xmlObject.Attributes["rotation"].Value);

		SnapObject so		= null;
		if(option == LoadOption.Design || option == LoadOption.Full)
			so				= thisGO.AddComponent<SnapObject>();
		Group group			= null;
		
		string type			= xmlObject.Attributes["type"].Value;
		int guid;
		
		try
		{
			// A parsable guid is kept and Common.GUID is raised past it, e.g. loading 7 while it
			// is 3 sets it to 8. A missing or unparsable guid takes the next free value instead.
			guid			= int.Parse(xmlObject.Attributes["guid"].Value);
			if(guid >= Common.GUID)
				Common.GUID	= guid + 1;
		}
		catch(Exception)
		{
			guid			= Common.GUID++;
		}
		
		if(type.Equals("part"))
		{
			try
			{
				Part part		= thisGO.AddComponent<Part>();
				part.guid		= guid;

				if(option == LoadOption.Design || option == LoadOption.Full)
					thisGO.AddComponent<MeshCollider>();

				// Part definitions are looked up in Resources under XML/Part/category/key; fixers
				// and cables use XML/Fixer/key and XML/Cable/key. A missing asset is logged, and
				// Load still runs.
				string path		= "XML/Part/" + xmlObject.Attributes["category"].Value + "/" + xmlObject.Attributes["key"].Value;
				part.xml		= Resources.Load(path, typeof(TextAsset)) as TextAsset;
				if(part.xml == null)
				{
					Debug.Log("Can not find " + path + ", guid : " + guid);
				}
				part.Load(option);

				if(option == LoadOption.Design || option == LoadOption.Full)
				{
					ShapeObject shape	= thisGO.AddComponent<ShapeObject>();
					shape.UpdateShape(false, null);
				}
				
				if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
				{
					BaseObject bo	= thisGO.AddComponent<BaseObject>();
					bo.SaveLayer();
				}
			}
			catch(Exception e)
			{
				Debug.Log("Error : " + e.Message + ", guid : " + guid);
			}
		}
		else if(type.Equals("fixer"))
		{
			Fixer fixer		= thisGO.AddComponent<Fixer>();
			fixer.guid		= guid;

			if(option == LoadOption.Design || option == LoadOption.Full)
				thisGO.AddComponent<MeshCollider>();

			string path		= "XML/Fixer/" + xmlObject.Attributes["key"].Value;
			fixer.xml		= Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if(fixer.xml == null)
			{
				Debug.Log("Can not find " + path + ", guid : " + guid);
			}
			fixer.Load(option);

			if(option == LoadOption.Design || option == LoadOption.Full)
			{
				ShapeObject shape	= thisGO.AddComponent<ShapeObject>();
				shape.UpdateShape(false, null);
			}

			if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
			{
				BaseObject bo	= thisGO.AddComponent<BaseObject>();
				bo.SaveLayer();
			}
		}
		else if(type.Equals("cable"))
		{
			Cable cable		= thisGO.AddComponent<Cable>();
			cable.guid		= guid;

			if(option == LoadOption.Design || option == LoadOption.Full)
				thisGO.AddComponent<MeshCollider>();
			
			string path		= "XML/Cable/" + xmlObject.Attributes["key"].Value;
			cable.xml		= Resources.Load(path, typeof(TextAsset)) as TextAsset;
			if(cable.xml == null)
			{
				Debug.Log("Can not find " + path + ", guid : " + guid);
			}
			cable.Load(option);

			if(option == LoadOption.Design || option == LoadOption.Full)
			{
				ShapeObject shape	= thisGO.AddComponent<ShapeObject>();
				shape.UpdateShape(false, null);
			}

			if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
			{
				BaseObject bo	= thisGO.AddComponent<BaseObject>();
				bo.SaveLayer();
			}
		}
		else if(type.Equals("group"))
		{
			if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
			{
				group			= thisGO.AddComponent<Group>();
				group.guid		= guid;
				group.name		= string.Format("Group[{0:d}]", group.guid);
				thisGO.name		= group.name;
			}
			else
			{
				thisGO.name		= "Group";
			}
		}
		
		if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
		{
			XmlNodeList eventNodes	= xmlObject.SelectNodes("event");
			foreach(XmlElement eventNode in eventNodes)
			{
				// Events with a non-negative index fill that slot of events, which the caller
				// later hands to the slide show; events with a negative index stay only on the
				// object.
				int index						= int.Parse(eventNode.Attributes["index"].Value);
				AniSlideEvent ase				= thisGO.AddComponent<AniSlideEvent>();
				ase.master						= aniSlideShow;
				
				ase.viewPos						= Common.StringToVector(eventNode.Attributes["viewPos"].Value);
				ase.viewLookAtPos				= Common.StringToVector(eventNode.Attributes["viewLookAtPos"].Value);
				
				string eventType				= eventNode.Attributes["type"].Value;
				if(eventType.Equals("move"))
				{
					ase.type					= AniSlideEvent.Type.Move;
					ase.startMovePos			= Common.StringToVector(eventNode.Attributes["startPos"].Value);
					ase.startMoveRot			= Common.StringToQuaternion(eventNode.Attributes["startRot"].Value);
					ase.endMovePos				= Common.StringToVector(eventNode.Attributes["endPos"].Value);
					ase.endMoveRot				= Common.StringToQuaternion(eventNode.Attributes["endRot"].Value);
				}
				else if(eventType.Equals("visible"))
				{
					ase.type					= AniSlideEvent.Type.Visible;
				}
				else if(eventType.Equals("visibleAll"))
				{
					ase.type					= AniSlideEvent.Type.VisibleAll;
				}
				
				ase.Index						= index;
				if(index >= 0)
					events[index]				= ase;
			}

			XmlNodeList items	= xmlObject.SelectNodes("item");
			if(items.Count > 0)
			{
				// Saved control defaults apply only when loading the object added a CtrlTable;
				// each item's address selects the entry, and its default sets initValue.
				CtrlTable ctrlTable				= thisGO.GetComponent<CtrlTable>();
				if(ctrlTable != null)
				{
					foreach(XmlElement item in items)
					{
						CtrlItem ctrlItem	= ctrlTable.GetItem(int.Parse(item.Attributes["address"].Value));
						ctrlItem.initValue	= int.Parse(item.Attributes["default"].Value);
					}
				}
			}
		}
		
		// Children are loaded before the group's shape and BaseObject are made, so both cover the
		// full set of children.
		XmlNodeList children	= xmlObject.SelectNodes("object");
		foreach(XmlElement child in children)
		{
			LoadObject(child, trans, events, option);
		}
		
		if(group != null)
		{
			if(option == LoadOption.Design || option == LoadOption.Full)
			{
				ShapeObject shape	= thisGO.AddComponent<ShapeObject>();
				shape.UpdateShape(true, null);
			}
		}
		
		if(group != null)
		{
			if(option == LoadOption.Design || option == LoadOption.Full || option == LoadOption.Play)
			{
				BaseObject bo	= thisGO.AddComponent<BaseObject>();
				bo.SaveLayer();

				// Only direct children are marked as grouped.
				foreach(Transform child in trans)
				{
					BaseObject cbo	= child.GetComponent<BaseObject>();
					if(cbo != null)
						cbo.isGrouped	= true;
				}
			}
		}
		
		if(group != null)
		{
			if(option == LoadOption.Design || option == LoadOption.Full)
			{
				so.Refresh();			// 그룹의 경우 저장 후 갱신해 주어야 함.
			}
		}
	}

	/// <summary>
	/// Returns at once for a null or empty path. The document is built first, and only the disk
	/// write sits in the try, so a failed write is logged as an error.
	/// </summary>
	public void Save(string path)
	{
		if(string.IsNullOrEmpty(path))
			return;

		Debug.Log("Save Path : " + path);

		XmlDocument xmldoc	= new XmlDocument();
		Save(xmldoc);

		try
		{
			xmldoc.Save(path);
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message);
		}
	}

	/// <summary>
	/// Writes General, holding name, author, desc, eventNum, View and a Base64 PNG Image that is
	/// empty when there is no image, then one object element per saved child of the robot, in the
	/// layout the loaders read.
	/// </summary>
	public void Save(XmlDocument xmldoc)
	{
		// Add XML Declaration
		XmlDeclaration decl	= xmldoc.CreateXmlDeclaration("1.0", null, null);
		decl.Encoding		= "UTF-8";
		decl.Standalone		= "yes";
		xmldoc.AppendChild(decl);
		
		// Add robot element
		XmlElement xmlRobot	= xmldoc.CreateElement("Robot");
		
		// Add general element
		XmlElement xmlGeneral	= xmldoc.CreateElement("General");
		XmlAttribute attr	= xmldoc.CreateAttribute("name");
		attr.Value			= name;
		xmlGeneral.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("author");
		attr.Value			= author;
		xmlGeneral.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("desc");
		attr.Value			= description;
		xmlGeneral.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("eventNum");
		attr.Value			= aniSlideShow.eventCount.ToString();
		xmlGeneral.Attributes.Append(attr);

		XmlElement xmlView	= xmldoc.CreateElement("View");
		attr				= xmldoc.CreateAttribute("position");
		attr.Value			= Common.VectorToString(viewPos);
		xmlView.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("target");
		attr.Value			= Common.VectorToString(viewLookAtPos);
		xmlView.Attributes.Append(attr);

		xmlGeneral.AppendChild(xmlView);

		XmlElement xmlImage	= xmldoc.CreateElement("Image");
		if(image != null)
		{
			xmlImage.InnerXml	= Convert.ToBase64String(image.EncodeToPNG());
		}
		xmlGeneral.AppendChild(xmlImage);

		xmlRobot.AppendChild(xmlGeneral);
		
		// Add objects element
		XmlElement xmlObjects = xmldoc.CreateElement("Objects");
		foreach(Transform child in CachedTransform)
		{
			int retryCount	= 3;
			bool result		= false;

			// Each top-level object gets up to three attempts; a failed attempt appends nothing,
			// so a retry starts clean.
			while(retryCount-- > 0 && result == false)
			{
				result		= SaveObject(xmldoc, xmlObjects, child);
			}
		}
		xmlRobot.AppendChild(xmlObjects);
		
		xmldoc.AppendChild(xmlRobot);
	}

	/// <summary>
	/// Returns true for objects it skips on purpose (inactive in the hierarchy, holes, ports,
	/// objects without BaseObject), and their whole subtrees are skipped with them. Returns false
	/// only when building the element throws, which happens before anything is appended. Position
	/// and rotation come from the BaseObject's stored values, not from the live transform.
	/// </summary>
	private bool SaveObject(XmlDocument xmldoc, XmlElement xmlParent, Transform obj)
	{
		if(obj.gameObject.activeInHierarchy == false)
			return true;

		Hole hole	= obj.GetComponent<Hole>();
		if(hole != null)
			return true;

		Port port	= obj.GetComponent<Port>();
		if(port != null)
			return true;

		BaseObject bo	= obj.GetComponent<BaseObject>();
		if(bo == null)
			return true;

		XmlElement xmlElem;
		XmlAttribute attr;
		
		try
		{
			xmlElem				= xmldoc.CreateElement("object");
			
			attr				= xmldoc.CreateAttribute("position");
			attr.Value			= Common.VectorToString(bo.position);
			xmlElem.Attributes.Append(attr);
			
			attr				= xmldoc.CreateAttribute("rotation");
			attr.Value			= Common.QuaternionToString(bo.rotation);
			xmlElem.Attributes.Append(attr);
			
			attr				= xmldoc.CreateAttribute("type");
			BaseComponent bc	= obj.GetComponent<BaseComponent>();
			Part part			= bc as Part;
			if(part != null)
			{
				attr.Value		= "part";
				xmlElem.Attributes.Append(attr);
				
				attr			= xmldoc.CreateAttribute("category");
				attr.Value		= part.category;
				xmlElem.Attributes.Append(attr);
				
				attr			= xmldoc.CreateAttribute("key");
				attr.Value		= part.key;
				xmlElem.Attributes.Append(attr);

				attr			= xmldoc.CreateAttribute("guid");
				attr.Value		= part.guid.ToString();
				xmlElem.Attributes.Append(attr);
			}
			else
			{
				Fixer fixer		= bc as Fixer;
				if(fixer != null)
				{
					attr.Value	= "fixer";
					xmlElem.Attributes.Append(attr);
					
					attr		= xmldoc.CreateAttribute("key");
					attr.Value	= fixer.key;
					xmlElem.Attributes.Append(attr);
					
					attr		= xmldoc.CreateAttribute("guid");
					attr.Value	= fixer.guid.ToString();
					xmlElem.Attributes.Append(attr);
				}
				else
				{
					Cable cable	= bc as Cable;
					if(cable != null)
					{
						attr.Value	= "cable";
						xmlElem.Attributes.Append(attr);
						
						attr		= xmldoc.CreateAttribute("key");
						attr.Value	= cable.key;
						xmlElem.Attributes.Append(attr);
						
						attr		= xmldoc.CreateAttribute("guid");
						attr.Value	= cable.guid.ToString();
						xmlElem.Attributes.Append(attr);
					}
					else
					{
						Group group	= bc as Group;
						if(group != null)
						{
							attr.Value	= "group";
							xmlElem.Attributes.Append(attr);
							
							attr		= xmldoc.CreateAttribute("guid");
							attr.Value	= group.guid.ToString();
							xmlElem.Attributes.Append(attr);
						}
					}
				}
			}

			AniSlideEvent[] ases		= obj.GetComponents<AniSlideEvent>();
			foreach(AniSlideEvent ase in ases)
			{
				XmlElement child	= xmldoc.CreateElement("event");
				attr				= xmldoc.CreateAttribute("index");
				// Events found in the slide show's order are saved with their place in it, so
				// saved indices follow the current play order; any other event keeps its own
				// Index.
				int eventOrderIndex	= aniSlideShow.eventOrders.IndexOf(ase);
				if(eventOrderIndex != -1)
				{
					attr.Value		= eventOrderIndex.ToString();
				}
				else
				{
					attr.Value		= ase.Index.ToString();
				}
				child.Attributes.Append(attr);
				
				attr	= xmldoc.CreateAttribute("viewPos");
				attr.Value	= Common.VectorToString(ase.viewPos);
				child.Attributes.Append(attr);
				
				attr	= xmldoc.CreateAttribute("viewLookAtPos");
				attr.Value	= Common.VectorToString(ase.viewLookAtPos);
				child.Attributes.Append(attr);
				
				attr	= xmldoc.CreateAttribute("type");
				if(ase.type == AniSlideEvent.Type.Move)
				{
					attr.Value	= "move";
					child.Attributes.Append(attr);

					attr	= xmldoc.CreateAttribute("startPos");
					attr.Value	= Common.VectorToString(ase.startMovePos);
					child.Attributes.Append(attr);
					
					attr	= xmldoc.CreateAttribute("startRot");
					attr.Value	= Common.QuaternionToString(ase.startMoveRot);
					child.Attributes.Append(attr);
					
					attr	= xmldoc.CreateAttribute("endPos");
					attr.Value	= Common.VectorToString(ase.endMovePos);
					child.Attributes.Append(attr);
					
					attr	= xmldoc.CreateAttribute("endRot");
					attr.Value	= Common.QuaternionToString(ase.endMoveRot);
					child.Attributes.Append(attr);
				}
				else if(ase.type == AniSlideEvent.Type.Visible)
				{
					attr.Value	= "visible";
					child.Attributes.Append(attr);
				}
				else if(ase.type == AniSlideEvent.Type.VisibleAll)
				{
					attr.Value	= "visibleAll";
					child.Attributes.Append(attr);
				}
				
				xmlElem.AppendChild(child);
			}
			
			CtrlTable ctrlTable			= obj.GetComponent<CtrlTable>();
			if(ctrlTable != null)
			{
				for(int i = 0;i < ctrlTable.items.Length;i++)
				{
					XmlElement item		= xmldoc.CreateElement("item");
					attr				= xmldoc.CreateAttribute("address");
					attr.Value			= ctrlTable.items[i].address.ToString();
					item.Attributes.Append(attr);

					attr				= xmldoc.CreateAttribute("default");
					attr.Value			= ctrlTable.items[i].initValue.ToString();
					item.Attributes.Append(attr);

					xmlElem.AppendChild(item);
				}
			}
		}
		catch(Exception e)
		{
			if(obj != null)
			{
				BaseComponent bc = obj.GetComponent<BaseComponent>();
				if(bc != null)
				{
					Debug.Log("Exception in Save : " + bc.key + "[" + bc.guid + "]");
				}
			}
			Debug.Log(e.Message);
			return false;
		}

		xmlParent.AppendChild(xmlElem);
		foreach(Transform child in obj)
		{
			// After the decrement retryCount is 2 on the first pass, so only the second and third
			// attempts are logged, as retry : 2 and retry : 3.
			int retryCount	= 3;
			bool result		= false;

			while(retryCount-- > 0 && result == false)
			{
				if(retryCount != 2)
					Debug.Log("retry : " + (3 - retryCount));
				result		= SaveObject(xmldoc, xmlElem, child);
			}
		}

		return true;
	}

	/// <summary>
	/// Writes the same layout as Save, but each top-level object is tried only once.
	/// </summary>
	public void Export(string path)
	{
		if(path == null)
			return;
		if(path.Length == 0)
			return;
		
		XmlDocument xmldoc	= new XmlDocument();
		Export(xmldoc);

		try
		{
			xmldoc.Save(path);
		}
		catch(Exception e)
		{
			Debug.LogError(e.Message);
		}
	}

	void Export(XmlDocument xmldoc)
	{
		// Add XML Declaration
		XmlDeclaration decl	= xmldoc.CreateXmlDeclaration("1.0", null, null);
		decl.Encoding		= "UTF-8";
		decl.Standalone		= "yes";
		xmldoc.AppendChild(decl);
		
		// Add robot element
		XmlElement xmlRobot	= xmldoc.CreateElement("Robot");
		
		// Add general element
		XmlElement xmlGeneral	= xmldoc.CreateElement("General");
		XmlAttribute attr	= xmldoc.CreateAttribute("name");
		attr.Value			= name;
		xmlGeneral.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("author");
		attr.Value			= author;
		xmlGeneral.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("desc");
		attr.Value			= description;
		xmlGeneral.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("eventNum");
		attr.Value			= aniSlideShow.eventCount.ToString();
		xmlGeneral.Attributes.Append(attr);

		XmlElement xmlView	= xmldoc.CreateElement("View");
		attr				= xmldoc.CreateAttribute("position");
		attr.Value			= Common.VectorToString(viewPos);
		xmlView.Attributes.Append(attr);
		attr				= xmldoc.CreateAttribute("target");
		attr.Value			= Common.VectorToString(viewLookAtPos);
		xmlView.Attributes.Append(attr);

		xmlGeneral.AppendChild(xmlView);

		XmlElement xmlImage	= xmldoc.CreateElement("Image");
		if(image != null)
		{
			xmlImage.InnerXml	= Convert.ToBase64String(image.EncodeToPNG());
		}
		xmlGeneral.AppendChild(xmlImage);

		xmlRobot.AppendChild(xmlGeneral);
		
		// Add objects element
		XmlElement xmlObjects = xmldoc.CreateElement("Objects");
		foreach(Transform child in CachedTransform)
		{
			SaveObject(xmldoc, xmlObjects, child);
		}
		xmlRobot.AppendChild(xmlObjects);
		
		xmldoc.AppendChild(xmlRobot);
	}

	/// <summary>
	/// Reads only the General/Image thumbnail and returns null for an empty path, a missing element
	/// or any error, which is logged. LoadImage sets the texture size from the image, so the 160 by
	/// 160 starting size does not last.
	/// </summary>
	public static Texture2D PreviewImageFromFile(string path)
	{
		if(path == null)
			return null;

		if(path.Length == 0)
			return null;
		
		XmlDocument xmldoc	= new XmlDocument();
		xmldoc.XmlResolver	= null;
		Texture2D image		= null;
		
		try
		{
			xmldoc.Load(path);

			XmlElement xmlImage	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/Image");
			if(xmlImage != null && xmlImage.InnerXml != null)
			{
				image			= new Texture2D(160, 160, TextureFormat.ARGB32, false);
				image.LoadImage(Convert.FromBase64String(xmlImage.InnerXml));
			}
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
		return image;
	}
	
	public static Texture2D PreviewImageFromAsset(TextAsset asset)
	{
		if(asset == null)
			return null;

		XmlDocument xmldoc	= new XmlDocument();
		Texture2D image		= null;
		
		try
		{
			System.IO.StringReader reader	= new StringReader(asset.text);
			xmldoc.Load(XmlReader.Create(reader));

			XmlElement xmlImage	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/Image");
			if(xmlImage != null && xmlImage.InnerXml != null)
			{
				image			= new Texture2D(160, 160, TextureFormat.ARGB32, false);
				image.LoadImage(Convert.FromBase64String(xmlImage.InnerXml));
			}
		}
		catch(Exception e)
		{
			Debug.Log("Failed to load from asset!");
			Debug.Log(e.Message);
		}
		return image;
	}

	/// <summary>
	/// Works as PreviewImageFromAsset does, but starts from a 100 by 100 texture.
	/// </summary>
	public static Texture2D SmallImageFromAsset(TextAsset asset)
	{
		if(asset == null)
			return null;

		XmlDocument xmldoc	= new XmlDocument();
		Texture2D image		= null;
		
		try
		{
			System.IO.StringReader reader	= new StringReader(asset.text);
			xmldoc.Load(XmlReader.Create(reader));
			
			XmlElement xmlImage	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General/Image");
			if(xmlImage != null && xmlImage.InnerXml != null)
			{
				image			= new Texture2D(100, 100, TextureFormat.ARGB32, false);
				image.LoadImage(Convert.FromBase64String(xmlImage.InnerXml));
			}
		}
		catch(Exception e)
		{
			Debug.Log("Failed to load from asset!");
			Debug.Log(e.Message);
		}
		return image;
	}
	
	/// <summary>
	/// Returns null for a null or empty path, and an empty string when General is missing or
	/// reading fails.
	/// </summary>
	public static string PreviewNameFromFile(string path)
	{
		if(path == null)
			return null;

		if(path.Length == 0)
			return null;
		
		XmlDocument xmldoc	= new XmlDocument();
		xmldoc.XmlResolver	= null;
		string name			= string.Empty;
		
		try
		{
			xmldoc.Load(path);

			XmlElement xmlGeneral	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General");
			if(xmlGeneral != null)
				name			= xmlGeneral.Attributes["name"].Value;
		}
		catch(Exception e)
		{
			Debug.Log(e.Message);
		}
		return name;
	}
	
	public static string PreviewNameFromAsset(TextAsset asset)
	{
		if(asset == null)
			return null;

		XmlDocument xmldoc	= new XmlDocument();
		string name			= string.Empty;
		
		try
		{
			System.IO.StringReader reader	= new StringReader(asset.text);
			xmldoc.Load(XmlReader.Create(reader));

			XmlElement xmlGeneral	= (XmlElement)xmldoc.SelectSingleNode("/Robot/General");
			if(xmlGeneral != null)
				name			= xmlGeneral.Attributes["name"].Value;
		}
		catch(Exception e)
		{
			Debug.Log("Failed to load from asset!");
			Debug.Log(e.Message);
		}
		return name;
	}

	/// <summary>
	/// Orders two transforms by ancestry below the robot: 1 when trans1 is an ancestor of trans2,
	/// -1 when trans2 is an ancestor of trans1, and 0 for the same or unrelated transforms. The
	/// upward walks stop at the robot's transform, so the robot never counts as an ancestor.
	/// Example: for a group G holding part P, CompareParent(G, P) is 1.
	/// </summary>
	public int CompareParent(Transform trans1, Transform trans2)
	{
		if(trans1 == trans2)
			return 0;
		if(trans1 == trans2.parent)
			return 1;

		if(trans1.parent == trans2)
			return -1;

		for(Transform parent = trans1.parent;parent != null && parent != CachedTransform;parent = parent.parent)
		{
			if(parent == trans2)
				return -1;
		}

		for(Transform parent = trans2.parent;parent != null && parent != CachedTransform;parent = parent.parent)
		{
			if(parent == trans1)
				return 1;
		}

		return 0;
	}
}
