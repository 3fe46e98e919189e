/*
 * Keeps a history of an equation's card lines for undo, and draws it with Unity's immediate-mode
 * GUI. After Start, the list ends with the line being edited, and the entry before it is a saved
 * snapshot of that line. PutEqtLineInMemory pushes a new snapshot. UndoEqtLine either restores the
 * current line from its snapshot or drops the last pair. Parallel lists hold each line's animated
 * position, target position and move count, and are kept index-aligned with the line list.
 * FixedUpdate slides positions toward their targets, while DrawMainEqt and DrawListEqt draw the
 * current line and up to five older ones.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations
{
    /**
     *  La liste chainee des cartelines 
     * 
     * */
    
    public class CardLineList
    {
        public CardLineList(Vector2 Pos)
        {
            m_Font = new SpriteFont();
            m_EqualPos = Pos;
            
            // The sign textures are static and shared by every instance, so only the first
            // construction loads them; the null check on the equals texture guards all three.
            if (m_TexButtonEqual == null)
            {
                m_TexButtonEqual = (Texture2D)Resources.Load("Images/Fx/MultDivT/egal_t2");
                m_TexButtonPlus = (Texture2D)Resources.Load("Images/Fx/MultDivT/CT06");
                m_TexButtonMinus = (Texture2D)Resources.Load("Images/Fx/MultDivT/CT05");
            }
            
        }
       

        public void ComputeLGoal()
        {
            m_LPosGoal.Clear();
            
            for(var i=0;i<m_LEqtLine.Count;i++)
            {
                var y = (m_LEqtLine.Count - 2 - i);
                
                // Older lines stack upward. With m_Zoom 0.6 and three lines, y is 1, 0 and -1,
                // giving targets (204.8,-20), (204.8,80) and (204.8,180): the current line sits at
                // m_StartingPos and each older one is 100 units higher.
                m_LPosGoal.Add(new Vector2(512 * (1 - m_Zoom),-100 * (y+1) + 450 * (1 - m_Zoom)));
            }
        }

        public void Start(CardLine mel)
        {
            // Seeds the snapshot/current pair: the passed line becomes the first snapshot, and its
            // clone becomes the editable line that GetEquationLine returns; both start at
            // m_StartingPos with zero moves.
            m_LEqtLine.Clear();
            m_LEqtLine.Add(mel);
            m_LEqtLine.Add((CardLine)(mel.Clone()));
            ComputeLGoal();
            m_LPosCurrent.Clear();
            m_LPosCurrent.Add(m_StartingPos);
            m_LPosCurrent.Add(m_StartingPos);
            
            m_LNbMove.Clear();
            m_LNbMove.Add(0);
            m_LNbMove.Add(0);
        }

        public void PutEqtLineInMemory()
        {
            if (m_LEqtLine.Count >= 2)
            {
                // If the current line still compares identical to its snapshot, nothing has
                // changed since the last save, so no duplicate entry is pushed.
                if (m_LEqtLine[m_LEqtLine.Count - 1].IsIdentical(m_LEqtLine[m_LEqtLine.Count - 2]))
                    return;
            }
            var meqt = (CardLine) GetEquationLine().Clone();
            // Inserting just before the current line makes the clone the new snapshot while the
            // current line stays last, e.g. [A, B] becomes [A, B', B]; the appended position entry
            // restarts the current line at m_StartingPos.
            m_LEqtLine.Insert(m_LEqtLine.Count - 1, meqt);
            ComputeLGoal();
            m_LPosCurrent.Add(m_StartingPos);

            m_CurrentHasChanged = false;
            
            // The new entry inherits the latest move count, so counting continues from the saved
            // state.
            m_LNbMove.Add(m_LNbMove[m_LNbMove.Count - 1]);
            
        }

        public void CurrentHasChanged()
        {
            m_CurrentHasChanged = true;
        }

        public CardLine GetEquationLine()
        {
            if (m_LEqtLine.Count == 0)
                return null;
            return m_LEqtLine[m_LEqtLine.Count - 1];
        }

       
        public bool CanUndo()
        {
            // Undo is possible while history exists beyond the initial pair, or while the current
            // line has unsaved edits.
            return m_LEqtLine.Count > 2 || m_CurrentHasChanged;
        }

        public void UndoEqtLine()
        {
            // Unsaved edits are undone first: the current line becomes a fresh clone of its
            // snapshot and its move count is rolled back, leaving the history length unchanged.
            if (m_CurrentHasChanged)
            {
                m_LEqtLine[m_LEqtLine.Count - 1] = (CardLine) m_LEqtLine[m_LEqtLine.Count - 2].Clone();
                m_LNbMove[m_LNbMove.Count-1] =m_LNbMove[m_LNbMove.Count-2];
            }
            else if (m_LEqtLine.Count > 2)
            {

                // Drops the current line and its snapshot from every parallel list;
                // PutEqtLineInMemory then re-clones the new last line to rebuild the pair.
                // Example: [A, B', C', C] becomes [A, B'], then [A, B'', B'].
                m_LEqtLine.RemoveAt(m_LEqtLine.Count - 1);
                m_LEqtLine.RemoveAt(m_LEqtLine.Count - 1);
                
                m_LPosCurrent.RemoveAt(m_LPosCurrent.Count-1);
                m_LPosCurrent.RemoveAt(m_LPosCurrent.Count-1);
                
                m_LPosGoal.RemoveAt(m_LPosGoal.Count-1);
                m_LPosGoal.RemoveAt(m_LPosGoal.Count-1);
                
                m_LNbMove.RemoveAt(m_LNbMove.Count - 1);
                m_LNbMove.RemoveAt(m_LNbMove.Count - 1);
                
                PutEqtLineInMemory();
            }
            m_CurrentHasChanged = false;
        }
        
        public void RedoEqtLine(){}


        /**
         *  Si on a une paire de eqtButDoubled on g le derniere et on recopie les derniere 
         *   modification pour avoir l'equivalence car dans la signation il n'y pas besoin d'equivalence
         *      mais dans la liste il y a besoin de l'equivalence
         */
        public void CopyLastModificationsToDoubledLine()
        {
            if (m_LEqtLine.Count >= 2)
            {
                var mel1 = m_LEqtLine[m_LEqtLine.Count - 2];
                var mel2 = m_LEqtLine[m_LEqtLine.Count - 1];

                // When the current line still counts as identical to its snapshot, the snapshot is
                // replaced by a fresh clone of it, so the two stay distinct objects carrying the
                // same latest state.
                if (mel1.IsIdentical(mel2))
                    m_LEqtLine[m_LEqtLine.Count - 2] = (CardLine) mel2.Clone();
            }
        }

        public void FixedUpdate()
        {
            for (var i = 0; i < m_LPosGoal.Count; i++)
            {
                // Each call moves a position at most m_MoveSpeed straight toward its target and
                // snaps once closer than that; from (0,0) to (0,10) at speed 3 it goes to (0,3),
                // (0,6), (0,9), then (0,10).
                if ((m_LPosGoal[i] - m_LPosCurrent[i]).magnitude < m_MoveSpeed)
                {
                    m_LPosCurrent[i] = m_LPosGoal[i];
                }
                else
                {
                    var nv = new Vector2();
                    nv.x = m_LPosCurrent[i].x + (m_LPosGoal[i].x - m_LPosCurrent[i].x) *
                        (m_MoveSpeed / (m_LPosGoal[i] - m_LPosCurrent[i]).magnitude);

                    nv.y = m_LPosCurrent[i].y + (m_LPosGoal[i].y - m_LPosCurrent[i].y) *
                        (m_MoveSpeed / (m_LPosGoal[i] - m_LPosCurrent[i]).magnitude);

                    m_LPosCurrent[i] = nv;
                }
            }
        }

        public void
            OnGUIEqtGroup(CardGroup group, Vector2 _Dec, float _Zoom)
        {
            var sortedIndices = new List<int>();

            for (var k = 0; k < group.elements.Count; k++)
            {
                var card = group.elements[k].card;
                card.DrawCard(_Dec, new Vector2(_Zoom, _Zoom));

                // sortedIndices is built by insertion sort on global x so signs can go between
                // horizontal neighbours; a card whose x ties an earlier one is inserted before it.
                var i = 0;
                for (int j = 0; j < sortedIndices.Count; j++)
                {
                    var placedIndex = sortedIndices[j];

                    var placedCard = group.elements[placedIndex].card;

                    if (card.globalRect.x > placedCard.globalRect.x)
                        i = j + 1;
                }
                sortedIndices.Insert(i, k);
            }

            /*Draw +- between pokemons*/
            if (m_IsInLine)
                if (m_TexButtonPlus != null)
                    for (var k = 0; k < group.elements.Count - 1; k++)
                    {
                        Rect r = new Rect();
                        var leftCard = group.elements[sortedIndices[k]].card;
                        var rightCard = group.elements[sortedIndices[k + 1]].card;

                        var signTexture = m_TexButtonPlus;

                        // Each sign reflects the positive flag of the card to its right, so the
                        // leftmost card gets none.
                        if (!group.elements[sortedIndices[k + 1]].positive)
                            signTexture = m_TexButtonMinus;

                        r.width = signTexture.width * rightCard.globalScale.x;
                        r.height = signTexture.height * rightCard.globalScale.y;
                        // Centres the sign in the gap between the left card's right edge and the
                        // right card's left edge: left x 100 with width 50, and right x 200, give
                        // a centre of 175, so a 20-wide sign starts at 165.
                        r.x = ((rightCard.globalRect.x + (leftCard.globalRect.x + leftCard.globalRect.width)) / 2) -
                              r.width / 2;
                        r.y = rightCard.globalRect.y + rightCard.globalRect.height / 2 - r.height / 2;

                        GUI.DrawTexture(r.AdaptToScreenR(), signTexture);
                    }
        }

        public void DrawMainEqt(Board board)
        {
            var equationLine = GetEquationLine();

            // Copied before drawing, so the groups show plus and minus signs only in line mode.
            m_IsInLine = board.isInLine;

            OnGUIEqtGroup(equationLine.m_LeftSide, Vector2.zero, 1f);
            OnGUIEqtGroup(equationLine.m_RightSide, Vector2.zero, 1f);

            if (m_ShowEqual)
                if (m_IsInLine)
                    if (m_TexButtonEqual != null)
                    {
                        // Centred horizontally between board1's right edge and board2's left edge,
                        // and vertically on board1's middle.
                        GUI.DrawTexture(
                            new Rect
                            {
                                x = (board.board1.xMax + board.board2.xMin) / 2 - m_TexButtonEqual.width / 2,
                                y = (board.board1.yMax + board.board1.yMin) / 2 - m_TexButtonEqual.height / 2,
                                width = m_TexButtonEqual.width,
                                height = m_TexButtonEqual.height
                            }.AdaptToScreenR(), m_TexButtonEqual
                        );
                    }
        }

        public void DrawListEqt()
        {
            /*Old of the list*/
            for (var i = 0; i < 5; i++)
            {
                // Walks back through at most five entries before the current line, skipping
                // negative indices; with three lines, only indices 1 and 0 are drawn, each at its
                // animated offset and at m_Zoom.
                var ij = m_LEqtLine.Count - 2 - i;
                if (ij >= 0)
                {
                    OnGUIEqtGroup(m_LEqtLine[ij].m_LeftSide, m_LPosCurrent[ij], m_Zoom);

                    OnGUIEqtGroup(m_LEqtLine[ij].m_RightSide, m_LPosCurrent[ij], m_Zoom);
                }
            }
        }


        public int GetNbMove()
        {
            if (m_LNbMove.Count < 1)
                return 0;
            // The last entry belongs to the current line; before Start this returns 0.
            return m_LNbMove[m_LNbMove.Count - 1];
        }

        public void AddOneMove()
        {
            if (m_LNbMove.Count < 1)
                return;
            m_LNbMove[m_LNbMove.Count - 1] += 1;
        }

        
        /* atributs */
        public SpriteFont m_Font;
        public Vector2 m_EqualPos;
        public Color m_Color = Color.black;

        public float m_Depth = 0.1f;

        public bool m_IsInLine = true;

        /// <summary>
        /// Ordered oldest first; once Start has run it always holds at least two lines.
        /// </summary>
        private readonly List<CardLine> m_LEqtLine = new List<CardLine>();

        /*Variable pour animer la ligne*/
        public float m_MoveLength = 1;
        public float m_MoveSpeed = 3f;

        public List<Vector2> m_LPosCurrent = new List<Vector2>();
        public List<Vector2> m_LPosGoal = new List<Vector2>();

        /// <summary>
        /// Evaluated from the static m_Zoom when an instance is created, giving (204.8, 180) at
        /// 0.6; later zoom changes do not move it.
        /// </summary>
        public Vector2 m_StartingPos = new Vector2(512 * (1 - m_Zoom), 450 * (1 - m_Zoom));

        public List<int> m_LNbMove = new List<int>();
        /// <summary>
        /// Set by CurrentHasChanged and cleared on every save or undo; it decides which undo branch
        /// runs.
        /// </summary>
        private bool m_CurrentHasChanged = false;


        public static bool m_ShowEqual = true;

        /* For plus and minus */
        public static Texture2D m_TexButtonEqual;
        public static Texture2D m_TexButtonPlus;
        public static Texture2D m_TexButtonMinus;

        /// <summary>
        /// Static, so it scales the history of every instance and feeds ComputeLGoal and
        /// m_StartingPos.
        /// </summary>
        public static float m_Zoom = 0.6f;
    }
}
