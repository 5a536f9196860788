/*
 * Writes the whole workbench model to one text file in a fixed order. The order is object
 * instances, then points and segments, then each enum and each class followed by a blank line,
 * then nested-concept statements for rules that have nested concepts, then every rule, then each
 * rule's message and then audio tactics, and last each rule's state transitions. Each model object
 * writes its own text through writeData, and the one writer is passed by ref to all of them.
 */
using System.IO;





namespace SimileWorkbench.Exporter
{
    class IXSExporter
    {
        public void export( string filePath, WorkbenchViewModel viewModel )
        {
            // StreamWriter(string) replaces any existing file at filePath rather than appending to
            // it.
            StreamWriter writer = new StreamWriter( filePath );



            viewModel.ObjectInstancesContainer.writeData( ref writer );
            writer.WriteLine();

            viewModel.PointInfoContainer.writeData( ref writer );
            viewModel.SegmentInfoContainer.writeData( ref writer );

            for ( int i = 0;
                i < viewModel.SimileEnums.Enums.Count;
                i++ )
            {
                viewModel.SimileEnums.Enums[ i ].writeData( ref writer );
                writer.WriteLine();
            }

            writer.WriteLine();

            for ( int i = 0;
                i < viewModel.SimileClasses.ClassObjects.Count;
                i++ )
            {
                viewModel.SimileClasses.ClassObjects[ i ].writeData( ref writer );
                writer.WriteLine();
            }

            for ( int i = 0;
                i < viewModel.Rules.Count;
                i++ )
            {
                // Only rules holding at least one nested concept write these statements, and all
                // of them come before any rule body.
                if ( viewModel.Rules[ i ].NestedConceptsContainer.NestedConcepts.Count > 0 )
                {
                    viewModel.Rules[ i ].writeGIFTObjectStatements( ref writer );
                }
            }

            writer.WriteLine();

            for ( int i = 0;
                i < viewModel.Rules.Count;
                i++ )
            {
                viewModel.Rules[ i ].writeData( ref writer );
            }

            for ( int i = 0;
                i < viewModel.Rules.Count;
                i++ )
            {
                if ( viewModel.Rules[ i ].RuleTactics.MessageTacticsCollection.Count > 0 )
                {
                    foreach ( Tactic tactic in viewModel.Rules[ i ].RuleTactics.MessageTacticsCollection )
                    {
                        // Tactics are written after every rule, and each one is given the name of
                        // the rule that owns it.
                        tactic.writeData( ref writer, viewModel.Rules[ i ].RuleName );
                    }
                }
                if ( viewModel.Rules[ i ].RuleTactics.AudioTacticsCollection.Count > 0 )
                {
                    foreach ( Tactic tactic in viewModel.Rules[ i ].RuleTactics.AudioTacticsCollection )
                    {
                        tactic.writeData( ref writer, viewModel.Rules[ i ].RuleName );
                    }
                }
            }

            for ( int i = 0;
                i < viewModel.Rules.Count;
                i++ )
            {
                if ( viewModel.Rules[ i ].StateTransitions.Count > 0 )
                {
                    foreach ( StateTransition transition in viewModel.Rules[ i ].StateTransitions )
                    {
                        transition.writeData( ref writer, viewModel.Rules[ i ].RuleName );
                    }
                }
            }
            // Close flushes the buffered text to disk; the file is complete only after this call.
            writer.Close();
        }
    }
}
